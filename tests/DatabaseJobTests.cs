using System.IO;
using System.Linq;
using Xunit;

namespace FileInspection.Tests
{
    public class DatabaseJobTests
    {
        [Fact]
        public void FirstSplitWritesEveryDayOfTheYearFromTheDatabase()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Setting("FIRSTSPLITIMP", "true");
                // a distributor whose files are not CSV comes first and has nothing to split
                ProgramRun.Sql("insert into PDistributor (DistributorId, ERPCode, Distributor, IsActive) values ('000000000000000', 'D000', 'Fixed Width Distributor', 'true')");
                ProgramRun.Sql("insert into DistributorFileTypeSettings select '000000000000000', 2, FileExtension, 'SALE', NamingConvension, NoOfFiles, DateFormat, DiffCutOffDate, IsDifferentialImport from DistributorFileTypeSettings");
                ProgramRun.Sql("insert into PItem values (1, 12, 0.5)");
                ProgramRun.Sql("insert into PItemCompetition values (2, 6, 1)");
                // Links own item P001 and competition item C001 to distributor 000000000000001,
                // matching the sales rows below.
                ProgramRun.Sql("insert into ItemLink values ('000000000000001', 'P001', 1, '1', 0, 0), ('000000000000001', 'C001', 2, '1', 0, 0)");
                ProgramRun.Sql("insert into Sales values ('000000000000001', 'INV1', '2026-11-02', 'R001', 'P001', 1, 10, 0, 'CH1', '2026-11-02', 12, 100.5)");
                ProgramRun.Sql("insert into CompetitionSales values ('000000000000001', 'INV9', '2026-11-02', 'R002', 'C001', 2, 4, 1, 'CH9', '2026-11-02', 6, 20)");
                // 2027-03-31 is one of the 365 days checked below, so the DN file of that day must
                // hold this purchase.
                ProgramRun.Sql("insert into Purchases values ('000000000000001', 'PUR1', '2027-03-31', 'S001', 'P001', 1, 100, 0, 'BL1', '2027-03-30', 12, 900)");
                // The copy keeps the upper-case .TXT extension, and the wholefile check below
                // expects the name exactly as copied.
                File.Copy(ProgramRun.Top + "/tests/data/TORVOLOR_D001_RETAILER.txt", run.InWork("receive/TORVOLOR_D001_RETAILER.TXT"));

                run.Start();
                string[] verified = run.Files("verified");
                // Only two days have rows, so 365 files per type means days without transactions
                // get a file too.
                foreach (string type in new[] { "IN", "DN", "OT" })
                    Assert.Equal(365, verified.Count(f => f.StartsWith(type + "_1_")));
                // Single throws if a day has no file or more than one.
                string[] day = File.ReadAllLines(run.InWork("verified/" + verified.Single(f => f.StartsWith("IN_1_20261102_"))));
                // Dates come out as dd/MMM/yyyy, quantities with four decimals (10 -> "10.0000")
                // and amounts with two (100.5 -> "100.50"). The own sale and the competition sale
                // of the same day share one IN file, own row first.
                Assert.Equal(new[] {
                    "\"INV1\",\"02/Nov/2026\",\"R001\",\"P001\",\"10.0000\",\"0.0000\",\"CH1\",\"02/Nov/2026\",\"12\",\"100.50\"",
                    "\"INV9\",\"02/Nov/2026\",\"R002\",\"C001\",\"4.0000\",\"1.0000\",\"CH9\",\"02/Nov/2026\",\"6\",\"20.00\"" }, day);
                Assert.Contains("\"PUR1\",\"31/Mar/2027\",\"S001\"", File.ReadAllText(run.InWork("verified/" + verified.Single(f => f.StartsWith("DN_1_20270331_")))));
                // The AD file is named by the run date, not by a transaction date.
                Assert.Contains(verified, f => f.StartsWith("AD_1_" + ProgramRun.Today + "_"));
                Assert.Equal(new[] { "TORVOLOR_D001_RETAILER.TXT" }, run.Files("wholefile"));
            }
        }

        [Fact]
        public void DaywiseTransactionCheckMendsTransactionsAndBackupFiles()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // This switch is read from App.config, not SETTINGS. Dispose restores it.
                run.AppSetting("DaywiseTransactionCheck", "YES");
                // Day files are named type_1_yyyyMMdd_hash, one type per day: IN on 02, DN on 03,
                // OT on 04.
                File.WriteAllText(run.InWork("verified/IN_1_20261102_aaaa.txt"), "day file");
                File.WriteAllText(run.InWork("verified/DN_1_20261103_bbbb.txt"), "day file");
                File.WriteAllText(run.InWork("verified/OT_1_20261104_cccc.txt"), "day file");
                // Same day as the OT file but another hash. That day has no transactions and no
                // split file info, which makes it case 1E.
                File.WriteAllText(run.InWork("backuptxt/OT_1_20261104_dddd.txt"), "stale backup");
                // This name carries no day. The check must still reach the end line asserted
                // below.
                File.WriteAllText(run.InWork("verified/notes.txt"), "a file of no day");
                ProgramRun.Sql("insert into Sales values ('000000000000001', 'INV1', '2026-11-02', 'R001', 'P001', 1, 10, 0, 'CH1', '2026-11-02', 12, 100.5)");
                ProgramRun.Sql("insert into Purchases values ('000000000000001', 'PUR1', '2026-11-03', 'S001', 'P001', 1, 100, 0, 'BL1', '2026-11-03', 12, 900)");
                // Only the DN day of 2026-11-03 has split file info. The Sales day 2026-11-02 has
                // none and falls under case 1B.
                ProgramRun.Sql("insert into SPLITFILEINFO values ('000000000000001', 'DN', '2026-11-03', 'bbbb', 'false', 'false', 'false', 'true')");

                run.Start();
                string log = File.ReadAllText(ProgramRun.GenericLogFile);
                // 1B: transactions of a day without split file info are deleted
                Assert.Contains("Case 1B", log);
                Assert.Contains("Delete record from Sales table. DistributorId = '000000000000001' AND FileType = 'IN' AND Date = '2026-11-02'", log);
                Assert.Equal("0", ProgramRun.Rows("select count(*) from Sales").Rows[0][0].ToString());
                // 2B: a recorded day file missing from the backup folder is copied there
                Assert.Contains("Case 2B", log);
                Assert.Equal("day file", File.ReadAllText(run.InWork("backuptxt/DN_1_20261103_bbbb.txt")));
                // Copying the file to backuptxt clears DQCopyFileToBackupTxtPath.
                Assert.Equal("false", ProgramRun.Rows("select DQCopyFileToBackupTxtPath from SPLITFILEINFO").Rows[0][0]);
                // The purchase whose day has split file info is kept.
                Assert.Equal("1", ProgramRun.Rows("select count(*) from Purchases").Rows[0][0].ToString());
                // 1E: a backup file of a day without transactions or split file info is removed
                Assert.Contains("Case 1E", log);
                Assert.False(File.Exists(run.InWork("backuptxt/OT_1_20261104_dddd.txt")));
                Assert.Contains("DayWise Transaction check Ended", log);
            }
        }

        [Fact]
        public void RejectedFileMailProcedureIsCalledWhenTheDatabaseHasIt()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Setting("CALLREJECTEDFILEMAILPROC", "TRUE");
                // This first run has no procedure in the database, yet start and end of the call
                // are still logged.
                string log = run.Start();
                Assert.Contains("Start Calling proc for Rejected Mail", log);
                Assert.Contains("End Calling proc for Rejected Mail", log);

                ProgramRun.Sql("insert into FileWiseHashCode (FileName, FileType, Rejected) values ('TORVOLOR_D001_SALE.txt', 'IN', 'true')");
                // Created only now, so the second run is the one that can mark the rejected row.
                ProgramRun.Sql("create or replace procedure prInsertRejectedEntriesInFWHC() update FileWiseHashCode set RejectedMailTime = now() where Rejected = 'true'");
                try
                {
                    log = run.Start();
                    Assert.DoesNotContain("Error while executing prInsertRejectedEntriesInFWHC", log);
                    Assert.Equal(1, ProgramRun.Rows("select RejectedMailTime from FileWiseHashCode where RejectedMailTime is not null").Rows.Count);
                }
                finally
                {
                    // EmptyTables deletes only rows, so a leftover procedure would reach every
                    // later test.
                    ProgramRun.Sql("drop procedure prInsertRejectedEntriesInFWHC");
                }
            }
        }

        [Fact]
        public void MonitoringEntriesGoToSqlite()
        {
            string database = ProgramRun.Bin + "/Monitoring.db";
            // Monitoring.db lives in Bin, outside the work folder, so it is deleted here to leave
            // only this run's entries.
            File.Delete(database);
            using (ProgramRun run = new ProgramRun())
            {
                run.Setting("IsAlertSystem", "true");
                run.Start();
            }
            using (Mono.Data.Sqlite.SqliteConnection conn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + database))
            {
                conn.Open();
                System.Data.DataTable rows = new System.Data.DataTable();
                new Mono.Data.Sqlite.SqliteDataAdapter("select EntryType, Message, EstimatedTimeStartSpan, Project, EndTime from ProcessMonitoring order by Id", conn).Fill(rows);
                // The alert has an empty message, hence "Alert ". Nothing was received, hence the
                // count of 0.
                Assert.Equal(new[] { "Info Started", "Alert ", "Info No. of files in Receive 0", "Info Ended" },
                    rows.Rows.Cast<System.Data.DataRow>().Select(r => r["EntryType"] + " " + r["Message"]));
                Assert.Equal(30.0, System.Convert.ToDouble(rows.Rows[1]["EstimatedTimeStartSpan"]));
                Assert.NotEqual(System.DBNull.Value, rows.Rows[1]["EndTime"]);
            }
        }
    }
}
