using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace FileInspection.Tests
{
    public class ServerImportTests
    {
        static string Md5(string text)
        {
            // Lower-case hex of the MD5 of the UTF-8 bytes.
            return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        [Fact]
        public void CompleteSetIsValidatedSplitDaywiseAndRecorded()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("receive", "D001");
                string log = run.Start();
                Assert.Contains("Perfect OUTSTANDING file", log);
                Assert.Contains("Perfect RETURNS file", log);

                string[] verified = run.Files("verified");
                // November 2026 has 30 days, and each gets a file.
                Assert.Equal(30, verified.Count(f => f.StartsWith("IN_1_202611")));
                Assert.Equal(30, verified.Count(f => f.StartsWith("DN_1_202611")));
                Assert.Equal(30, verified.Count(f => f.StartsWith("OT_1_202611")));
                foreach (string type in new[] { "AD", "PR", "OS", "CL", "RT" })
                    Assert.Contains(verified, f => f.StartsWith(type + "_1_"));
                string[] day = File.ReadAllLines(run.InWork("verified/" + verified.Single(f => f.StartsWith("IN_1_20261102_"))));
                Assert.Equal("\"INV1\",\"02/Nov/2026\",\"R001\",\"P001\",\"10.0000\",\"0.0000\",\"CH1\",\"01/Jan/1900\",\"12\",\"100.00\"", day[0]);
                Assert.Equal(2, day.Length);
                // The name's hash covers the day's two lines joined with no separator.
                Assert.Contains("IN_1_20261102_" + Md5(day[0] + day[1]) + ".txt", verified);

                Assert.Equal(9, run.Files("wholefile").Length);
                Assert.Empty(run.Files("receive"));
                Assert.Equal("9", ProgramRun.Rows("select count(*) from FileWiseHashCode where Approved = 'true' and Rejected = 'false' and DistributorId = '000000000000001'").Rows[0][0].ToString());
                // MinDate and MaxDate come from the rows (02 to 05 Nov), not from the month-long
                // DATERANGE.
                Assert.Equal("2026-11-02 2026-11-05", string.Join(" ", ProgramRun.Rows("select MinDate, MaxDate from FileWiseHashCode where FileType = 'IN'").Rows[0].ItemArray));

                // the same set again: every file's hash is known, nothing is recorded twice
                run.Receive("receive", "D001");
                // Cleared so the repeat run's output can be seen. The check below also accepts a
                // missing folder.
                Directory.Delete(run.InWork("verified"), true);
                run.Start();
                // Still 9 rows: known hashes add no new row.
                Assert.Equal("9", ProgramRun.Rows("select count(*) from FileWiseHashCode").Rows[0][0].ToString());
                Assert.False(Directory.Exists(run.InWork("verified")) && run.Files("verified").Length > 0);
                Assert.Equal(9, run.Files("wholefile").Length);

                // once more, with rows that leave Rejected or HasPostDatedData empty
                ProgramRun.Sql("update FileWiseHashCode set Rejected = null where FileType = 'IN'");
                ProgramRun.Sql("update FileWiseHashCode set WinAppImportTime = now(), HasPostDatedData = null where FileType = 'DN'");
                run.Receive("receive", "D001");
                string again = run.Start();
                Assert.DoesNotContain("EntryInFileWiseHashCode Error", again);
            }
        }

        [Fact]
        public void LongCompanyAliasIsInspected()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // A ten-letter alias still matches the file names.
                run.Setting("COMPANYALIAS", "TORVOLORPH");
                foreach (string file in Directory.GetFiles(ProgramRun.Top + "/tests/data"))
                    File.Copy(file, run.InWork("receive/" + Path.GetFileName(file).Replace("TORVOLOR_", "TORVOLORPH_")));
                run.Start();
                Assert.Equal(9, run.Files("wholefile").Length);
            }
        }

        [Fact]
        public void DistributorWithoutFileWiseHashCodeIsSplitFromNonFwhcFolder()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Receive("nonfwhc", "D001");
                string log = run.Start();
                // An empty receive folder does not stop distributors read from nonfwhc.
                Assert.Contains("No files in RECEIVE Folder", log);
                Assert.Contains("Sample Distributor : D001 Inspection Started", log);
                Assert.Equal(30, run.Files("verified").Count(f => f.StartsWith("IN_1_202611")));
                Assert.DoesNotContain(run.Files("nonfwhc"), f => f.StartsWith("TORVOLOR_"));
                Assert.Equal(9, run.Files("wholefile").Length);
                // Files taken from nonfwhc leave no FileWiseHashCode rows.
                Assert.Equal("0", ProgramRun.Rows("select count(*) from FileWiseHashCode").Rows[0][0].ToString());
            }
        }

        [Fact]
        public void SetIsZippedForMailBeforeImport()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Setting("IsCreateZipForMailData", "true");
                run.Receive("receive", "D001");
                run.Start();
                // The zip is named by the ERP code.
                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(run.InWork("mailuploaded/D001.zip")))
                    Assert.Equal(9, zip.Entries.Count(e => e.Name.StartsWith("TORVOLOR_D001_")));
                Assert.Equal(9, run.Files("wholefile").Length);
            }
        }
    }
}
