using System.IO;
using System.Linq;
using Xunit;

namespace FileInspection.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Shared by all runs, so each test compares against the files present beforehand.
        /// </summary>
        static readonly string mailDir = ProgramRun.Top + "/work/mail";

        static ProgramRun RunWithDateRangeMismatch(string password)
        {
            ProgramRun run = new ProgramRun();
            run.Xml("SENDMAILFLAG", "YES");
            run.Xml("SMTPPASSWORD", password);
            run.Receive("receive", "D001");
            // One changed end date means the purchase range no longer matches the other files,
            // which produces the error that gets mailed.
            run.Edit("receive/TORVOLOR_D001_PURCHASE.txt", "\"30/Nov/2026\"", "\"29/Nov/2026\"");
            return run;
        }

        [Fact]
        public void ErrorLogIsMailedOverSmtp()
        {
            string[] before = Directory.GetFiles(mailDir);
            using (ProgramRun run = RunWithDateRangeMismatch("fileinspection"))
            {
                string log = run.Start();
                Assert.Contains("LOG File Mail Sent Succesufully to  ### errorlog@localhost", log);
                // Single demands exactly one new message.
                string message = File.ReadAllText(Directory.GetFiles(mailDir).Except(before).Single());
                Assert.Contains("From: fileinspection@localhost", message);
                Assert.Contains("To: errorlog@localhost", message);
                Assert.Contains("Subject: TORVOLOR Error Log ", message);
                Assert.Contains("Content-Type: text/html", message);
                Assert.Contains("Sample Distributor: D001: DATERANGE does not match in all files <br/>", message);
                Assert.Contains("Sample Distributor: D001: DATERANGE does not match in all files", File.ReadAllText(ProgramRun.ConsolidatedLogFile));
            }
        }

        [Fact]
        public void NoMailWithoutCredentials()
        {
            string[] before = Directory.GetFiles(mailDir);
            // An empty password counts as missing credentials, and no message is written.
            using (ProgramRun run = RunWithDateRangeMismatch(""))
            {
                Assert.Contains("Credentials Missing", run.Start());
                Assert.Equal(before, Directory.GetFiles(mailDir));
            }
        }
    }
}
