using System.IO;
using System.Linq;
using Xunit;

namespace FileInspection.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ClientSplitsWithEncryptedDistSettingsAndNoDatabase()
        {
            // These files sit in the shared bin folder, so the finally block removes them whatever
            // the outcome.
            string distSettings = ProgramRun.Bin + "/DistSettings.xml";
            string settings = ProgramRun.Bin + "/TORVOLOR_Settings.xml";
            using (ProgramRun run = new ProgramRun(false))
            {
                try
                {
                    run.AppSetting("ConnectionString", "");
                    run.Xml("IMPORTAT", "CLIENT");
                    File.Copy(run.InWork("TORVOLOR_Settings.xml"), settings);
                    // The work folder replaces @WORK@ so folder paths point into this run.
                    File.WriteAllText(distSettings, File.ReadAllText(ProgramRun.Top + "/src/DistSettings.xml").Replace("@WORK@", run.Work));
                    run.Receive("receive", "D001");

                    string log = run.Start();
                    Assert.Contains("Run At  ### CLIENT", log);
                    Assert.Equal(30, run.Files("verified").Count(f => System.Text.RegularExpressions.Regex.IsMatch(f, @"^IN_1_202611\d\d_[0-9a-f]{32}\.txt$")));
                    Assert.Equal(9, run.Files("wholefile").Length);
                    string encrypted = File.ReadAllText(distSettings);
                    // The first run rewrites DistSettings in encrypted form, leaving no plain
                    // FOLDERPATH.
                    Assert.Contains("<EncryptedData", encrypted);
                    Assert.DoesNotContain("FOLDERPATH", encrypted);

                    // RETURNS is left out, so the set falls one short of the 9 required files.
                    run.Receive("receive", "D001", "PRODUCT", "RETAILER", "SALE", "PURCHASE", "ADJUSTMENT", "OUTSTANDING", "BILL", "CLOSINGSTOCK");
                    log = run.Start();
                    Assert.Contains("No. of Files does not match requirement of 9 files", log);
                    Assert.Contains("TORVOLOR_D001_RETURNS.txt file not present", log);
                    Assert.Contains("<EncryptedData", File.ReadAllText(distSettings));

                    // a set without SALE: RETAILER is checked for the customers of ADJUSTMENT, whose last row names none
                    File.WriteAllText(settings, File.ReadAllText(settings).Replace("<CHECKFILESEQUENCE>PRODUCT,RETAILER,SALE,PURCHASE,ADJUSTMENT,OUTSTANDING,BILL,CLOSINGSTOCK,RETURNS<", "<CHECKFILESEQUENCE>PRODUCT,ADJUSTMENT,RETAILER<")
                        .Replace("<NAME>vendorcode</NAME>\n    <WIDTH>10</WIDTH>\n    <DATATYPE>TEXT</DATATYPE>\n    <REQUIRED>YES", "<NAME>vendorcode</NAME>\n    <WIDTH>10</WIDTH>\n    <DATATYPE>TEXT</DATATYPE>\n    <REQUIRED>NO"));
                    // This starts again from the plain template, with 3 files and the product
                    // check on.
                    File.WriteAllText(distSettings, File.ReadAllText(ProgramRun.Top + "/src/DistSettings.xml").Replace("@WORK@", run.Work).Replace("<TOTALFILES>9", "<TOTALFILES>3").Replace("<CHECKBYPRODUCT>NO", "<CHECKBYPRODUCT>YES"));
                    // Files left from the rejected set are removed so only the three new files are
                    // received.
                    foreach (string file in Directory.GetFiles(run.InWork("receive"), "TORVOLOR_*"))
                        File.Delete(file);
                    run.Receive("receive", "D001", "PRODUCT", "ADJUSTMENT", "RETAILER");
                    File.AppendAllText(run.InWork("receive/TORVOLOR_D001_ADJUSTMENT.txt"), "\"ADJ2\",\"05/Nov/2026\",\"\",\"P002\",\"-1\",\"0\",\"AD2\",\"\",\"24\",\"-50.00\"\r\n");
                    // The log is deleted so the assertions see only this run's output.
                    File.Delete(ProgramRun.LogFile);
                    log = run.Start();
                    Assert.Contains("Perfect RETAILER file", log);
                    // Every received file must be taken out of the receive folder.
                    Assert.DoesNotContain(run.Files("receive"), f => f.StartsWith("TORVOLOR_"));
                }
                finally
                {
                    File.Delete(distSettings);
                    File.Delete(settings);
                }
            }
        }
    }
}
