using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FileInspection.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormLoadedAsProgramLoadsItRunsTheInspection()
        {
            using (new ProgramRun())
            {
                // This blocks until the form closes, so the log is read only after its load has
                // run.
                Application.Run(new MainForm());
                string log = ProgramRun.Log();
                Assert.Contains("MainForm_Load  ### Started 0", log);
                Assert.Contains("No files in RECEIVE Folder", log);
                Assert.DoesNotContain("does not Exist", log);
            }
        }

        [Fact]
        public void MissingFolderOrSettingStopsBeforeInspection()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // Setup creates this folder, and removing it makes the folder check fail.
                Directory.Delete(run.InWork("nonfwhc"));
                string log = run.Start();
                Assert.Contains("Folder does not Exist :," + run.InWork("nonfwhc"), log);
                Assert.DoesNotContain("Inspection Started", log);
            }
            using (ProgramRun run = new ProgramRun())
            {
                ProgramRun.Sql("delete from SETTINGS where ID = 'MovedOtherFiles'");
                string log = run.Start();
                Assert.Contains("Settings does not Exist :MovedOtherFiles, ", log);
                Assert.DoesNotContain("Inspection Started", log);
            }
            // a database that cannot be reached: the log still records each line
            using (ProgramRun run = new ProgramRun())
            {
                // The Replace changes nothing unless the string holds "Port=11433", and then the
                // database would stay reachable.
                run.AppSetting("ConnectionString", System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].Replace("Port=11433", "Port=1"));
                string log = run.Start();
                Assert.Contains("MainForm_Load  ### Started 0", log);
                Assert.DoesNotContain("Inspection Started", log);
            }
        }
    }
}
