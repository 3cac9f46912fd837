using System.IO;
using System.Linq;
using Xunit;

namespace FileInspection.Tests
{
    public class RejectionTests
    {
        [Fact]
        public void DateRangeMismatchRejectsTheWholeSet()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("receive", "D001");
                // One changed end date is enough to reject all nine files.
                run.Edit("receive/TORVOLOR_D001_PURCHASE.txt", "\"30/Nov/2026\"", "\"29/Nov/2026\"");
                string log = run.Start();
                Assert.Contains("DATERANGE does not match in all files", log);
                // Each rejected file gets a 14-digit stamp before its extension.
                Assert.Equal(9, run.Files("rejected").Count(f => System.Text.RegularExpressions.Regex.IsMatch(f, @"^TORVOLOR_D001_[A-Z]+_\d{14}\.txt$")));
                Assert.Empty(run.Files("receive"));
                Assert.Empty(run.Files("verified"));
                Assert.Contains("Sample Distributor: D001: DATERANGE does not match in all files", File.ReadAllText(ProgramRun.ConsolidatedLogFile));
            }
        }

        [Fact]
        public void IncompleteSetMovesToIncompleteSets()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // RETURNS is left out, so 8 of the 9 required files arrive.
                run.Receive("receive", "D001", "PRODUCT", "RETAILER", "SALE", "PURCHASE", "ADJUSTMENT", "OUTSTANDING", "BILL", "CLOSINGSTOCK");
                run.Start();
                Assert.Equal(8, run.Files("incompletesets").Length);
                Assert.Empty(run.Files("receive"));
                string consolidated = File.ReadAllText(ProgramRun.ConsolidatedLogFile);
                Assert.Contains("Sample Distributor : D001 No. of Files does not match requirement of 9 files", consolidated);
                // An incomplete set is not reported as other files.
                Assert.DoesNotContain("MovedOtherFiles", consolidated);
            }
        }

        [Fact]
        public void InvalidFileGetsRejectedRow()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("receive", "D001");
                // Blanking the product name fails the required-data check, reported at row 1.
                run.Edit("receive/TORVOLOR_D001_PRODUCT.txt", "\"Soap 100g\"", "\"\"");
                string log = run.Start();
                Assert.Contains("Required data in TORVOLOR_D001_PRODUCT.txt is blank at column=name : row= 1", log);
                Assert.Equal("true", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'PR'").Rows[0][0]);
                Assert.Contains(run.Files("rejected"), f => System.Text.RegularExpressions.Regex.IsMatch(f, @"^TORVOLOR_D001_PRODUCT_\d{14}\.txt$"));
            }
            // a free quantity that is no number, where the settings do not declare the column NUMERIC
            using (ProgramRun run = new ProgramRun())
            {
                // The match includes "\n" and four-space indents, so the sample settings must keep
                // LF line ends and this layout.
                run.Edit("TORVOLOR_Settings.xml", "<NAME>freequantity</NAME>\n    <WIDTH>10</WIDTH>\n    <DATATYPE>NUMERIC", "<NAME>freequantity</NAME>\n    <WIDTH>10</WIDTH>\n    <DATATYPE>TEXT");
                run.Receive("receive", "D001");
                // With the column declared TEXT, the column check lets "one" through, so it is the
                // sale or free check that rejects the file.
                run.Edit("receive/TORVOLOR_D001_SALE.txt", "\"5\",\"1\"", "\"5\",\"one\"");
                string log = run.Start();
                Assert.Contains("Sale or Free is not Numeric at row= 2", log);
                Assert.Equal("true", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'IN'").Rows[0][0]);
            }
            // a sale of no amount
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("receive", "D001");
                // An empty amount fails the number check on prst.
                run.Edit("receive/TORVOLOR_D001_SALE.txt", "\"12\",\"100.00\"", "\"12\",\"\"");
                string log = run.Start();
                Assert.Contains("Invalid Number in TORVOLOR_D001_SALE.txt is at column=prst : row= 1", log);
            }
            // settings that cannot be read: a column width that is no number
            using (ProgramRun run = new ProgramRun())
            {
                // A width of "ten" makes the retailer settings unreadable. The retailer file is
                // recorded under FileType AD.
                run.Edit("TORVOLOR_Settings.xml", "<RETAILER>\n    <NAME>code</NAME>\n    <WIDTH>10<", "<RETAILER>\n    <NAME>code</NAME>\n    <WIDTH>ten<");
                run.Receive("receive", "D001");
                string log = run.Start();
                Assert.Contains("validateADPRFileCSV Error", log);
                Assert.DoesNotContain("Perfect RETAILER file", log);
                Assert.Equal("true", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'AD'").Rows[0][0]);
            }
            // a sales file of no rows whose DATERANGE is not in dd/MMM/yyyy, checked against the cut-off date
            using (ProgramRun run = new ProgramRun())
            {
                run.Setting("ApplyCutOffDateDiffImport", "true");
                run.Receive("receive", "D001");
                // The sales file holds only its DATERANGE line, in dd/MM/yyyy.
                File.WriteAllText(run.InWork("receive/TORVOLOR_D001_SALE.txt"), "\"DATERANGE\",\"01/11/2026\",\"30/11/2026\"\n");
                // Purchase and adjustment get the same range, so the three ranges still agree and
                // the run reaches the sales validation.
                foreach (string type in new[] { "PURCHASE", "ADJUSTMENT" })
                    run.Edit("receive/TORVOLOR_D001_" + type + ".txt", "\"01/Nov/2026\",\"30/Nov/2026\"", "\"01/11/2026\",\"30/11/2026\"");
                string log = run.Start();
                Assert.Contains("validateINDNOTFile Error", log);
                Assert.Equal("true", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'IN'").Rows[0][0]);
            }
        }

        [Fact]
        public void UnknownCodesAreListedAndPastTheLimitRefuseTheFile()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("receive", "D001");
                // Both codes are unknown, so one CSV is written for items and one for retailers.
                run.Edit("receive/TORVOLOR_D001_SALE.txt", "\"R002\",\"P001\"", "\"R009\",\"P009\"");
                run.Start();
                string[] unknown = Directory.GetFiles(run.InWork("import/UNKNOWNCODES")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
                Assert.Equal(new[] { "D001_Sample Distributor_SALE_MissingItemCode.csv", "D001_Sample Distributor_SALE_MissingRetailerCode.csv" }, unknown);
                // After sorting, index 0 is the MissingItemCode file.
                Assert.Contains("INV2,05/Nov/2026,R009,P009,", File.ReadAllText(run.InWork("import/UNKNOWNCODES/" + unknown[0])));
                Assert.Contains("1 ItemCode will internally get created", File.ReadAllText(ProgramRun.ConsolidatedLogFile));
                // Under the default limit, unknown codes are only listed and the file stays
                // accepted.
                Assert.Equal("false", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'IN'").Rows[0][0]);
            }
            using (ProgramRun run = new ProgramRun())
            {
                // With a limit of 0, a single unknown item code rejects the sales file.
                run.Setting("PRUNKLimit", "0");
                run.Receive("receive", "D001");
                run.Edit("receive/TORVOLOR_D001_SALE.txt", "\"R002\",\"P001\"", "\"R002\",\"P009\"");
                string log = run.Start();
                Assert.Contains("1 Invoices with missing 1 ItemCode in Product file", log);
                Assert.Equal("true", ProgramRun.Rows("select Rejected from FileWiseHashCode where FileType = 'IN'").Rows[0][0]);
                Assert.Contains(run.Files("rejected"), f => f.StartsWith("TORVOLOR_D001_SALE_"));
            }
        }

        [Fact]
        public void LeftoverFilesMoveToTheirFolders()
        {
            using (ProgramRun run = new ProgramRun())
            {
                ProgramRun.Sql("insert into PDistributor (DistributorId, ERPCode, Distributor, IsActive) values ('000000000000002', 'D002', 'Closed Distributor', 'false')");
                // Copies every settings row to D002, as in DatabaseJobTests.
                ProgramRun.Sql("insert into DistributorFileTypeSettings select '000000000000002', FileType, FileExtension, FileSequence, NamingConvension, NoOfFiles, DateFormat, DiffCutOffDate, IsDifferentialImport from DistributorFileTypeSettings");
                run.Receive("receive", "D001");
                run.Receive("receive", "D002", "PRODUCT", "SALE");
                // D009 is not in PDistributor, and its closing stock goes to closingstock.
                run.Receive("receive", "D009", "CLOSINGSTOCK");
                File.WriteAllText(run.InWork("receive/TORVOLOR_D001_TEMPLATE1.txt"), "template");
                File.WriteAllText(run.InWork("receive/notes.txt"), "notes");
                run.Start();
                Assert.Equal(new[] { "TORVOLOR_D002_PRODUCT.txt", "TORVOLOR_D002_SALE.txt" }, run.Files("inactive"));
                Assert.Equal(new[] { "TORVOLOR_D001_TEMPLATE1.txt" }, run.Files("template"));
                Assert.Equal(new[] { "TORVOLOR_D009_CLOSINGSTOCK.txt" }, run.Files("closingstock"));
                Assert.Equal(new[] { "notes.txt" }, run.Files("otherfiles"));
                Assert.Empty(run.Files("receive"));
                // The file name follows the heading on the next line.
                Assert.Contains("Following File Moved to MovedOtherFiles folder" + System.Environment.NewLine + "notes.txt", File.ReadAllText(ProgramRun.ConsolidatedLogFile));
            }
        }
    }
}
