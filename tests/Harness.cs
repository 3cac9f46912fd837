using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FileInspection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileInspection.Tests
{
    /// <summary>
    /// One run of the program on a work folder of its own: the sample settings (db/settings.sql and
    /// src/TORVOLOR_Settings.xml) loaded into the SQL Server stand-in, all its folders, empty tables.
    /// </summary>
    public class ProgramRun : IDisposable
    {
        /// <summary>
        /// The program's folder. Logs and Monitoring.db are written under it.
        /// </summary>
        public static readonly string Bin = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        /// <summary>
        /// Four levels up from Bin is the repository top holding src, db and tests/data.
        /// </summary>
        public static readonly string Top = Path.GetFullPath(Path.Combine(Bin, "../../../.."));
        /// <summary>
        /// Fixed once when the class loads, so the log names below assume the run ends on the same
        /// date.
        /// </summary>
        public static readonly string Today = DateTime.Now.ToString("yyyyMMdd");
        public static readonly string LogFile = Bin + "/Log/InspectionLog_" + Today + ".txt";
        public static readonly string ConsolidatedLogFile = Bin + "/Log/InspectionConsolidatedLog_" + Today + ".txt";
        public static readonly string GenericLogFile = Bin + "/Log/FileInspection_GenericLog_" + Today + ".txt";
        static readonly string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        static readonly string[] folders = { "receive", "import", "nonfwhc", "inspected", "periodrejecteddiff", "periodrejectedold", "receivefinal", "mailer",
            "rejected", "template", "inactive", "incompletesets", "closingstock", "otherfiles", "blankfiles", "mailuploaded", "backuptxt", "verified", "wholefile" };
        static readonly string[] tables = { "SETTINGS", "FileTypeMaster", "PDistributor", "DistributorFileTypeSettings", "FileWiseHashCode", "SPLITFILEINFO", "PItem",
            "PItemCompetition", "ItemLink", "Sales", "CompetitionSales", "OtherTransaction", "CompetitionOtherTransaction", "Purchases", "CompetitionPurchases" };

        /// <summary>
        /// A fresh folder per run, so no run sees another's files.
        /// </summary>
        public readonly string Work = Path.Combine(Path.GetTempPath(), "fileinspection-test-" + Guid.NewGuid().ToString("N"));
        readonly Dictionary<string, string> changedAppSettings = new Dictionary<string, string>();
        readonly bool withDatabase;

        public ProgramRun(bool withDatabase = true)
        {
            this.withDatabase = withDatabase;
            foreach (string folder in folders)
                Directory.CreateDirectory(InWork(folder));
            // Every @WORK@ in the sample settings becomes this run's folder, keeping all paths
            // inside it.
            File.WriteAllText(InWork("TORVOLOR_Settings.xml"), File.ReadAllText(Top + "/src/TORVOLOR_Settings.xml").Replace("@WORK@", Work));
            // The log folder is shared by all runs, so it is cleared first and Log() then holds
            // only this run's lines.
            foreach (string log in Directory.Exists(Bin + "/Log") ? Directory.GetFiles(Bin + "/Log") : new string[0])
                File.Delete(log);
            // Without a database, nothing is emptied or loaded here, and Dispose skips EmptyTables
            // too.
            if (!withDatabase)
                return;
            // Emptied first, so settings.sql inserts into tables with no rows left from an earlier
            // run.
            EmptyTables();
            using (OdbcConnection conn = Open())
            {
                // Session variables exist only on this connection, so settings.sql has to run on
                // the same one.
                new OdbcCommand("set @work = '" + Work + "', @exe = '" + Work + "'", conn).ExecuteNonQuery();
                // Splits only where a semicolon ends a line. Blank pieces are skipped.
                foreach (string statement in File.ReadAllText(Top + "/db/settings.sql").Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
                    if (statement.Trim().Length > 0)
                        new OdbcCommand(statement, conn).ExecuteNonQuery();
            }
        }

        /// <summary>Leaves the database as a new one, for the next run or the README's start command.</summary>
        static void EmptyTables()
        {
            // Tables not listed here keep their rows between runs.
            using (OdbcConnection conn = Open())
                foreach (string table in tables)
                    new OdbcCommand("delete from " + table, conn).ExecuteNonQuery();
        }

        public string InWork(string name) { return Work + "/" + name; }

        public static OdbcConnection Open()
        {
            OdbcConnection conn = new OdbcConnection(connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Each value binds to the next "?" in order, since ODBC parameters are positional.
        /// </summary>
        public static void Sql(string statement, params object[] values)
        {
            using (OdbcConnection conn = Open())
            {
                OdbcCommand cmd = new OdbcCommand(statement, conn);
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("?", value);
                cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Rows(string query)
        {
            DataTable table = new DataTable();
            using (OdbcConnection conn = Open())
                new OdbcDataAdapter(query, conn).Fill(table);
            return table;
        }

        /// <summary>
        /// Value is passed before id to match the order of the two "?".
        /// </summary>
        public void Setting(string id, string value) { Sql("update SETTINGS set NAME = ? where ID = ?", value, id); }

        public void Xml(string tag, string value)
        {
            string file = InWork("TORVOLOR_Settings.xml");
            // Every element with that tag and no child elements gets the new text.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "<" + tag + ">[^<]*</" + tag + ">", "<" + tag + ">" + value + "</" + tag + ">"));
        }

        /// <summary>Changes a key of the App.config the program reads, for this run only.</summary>
        public void AppSetting(string key, string value)
        {
            // Changes the configuration ConfigurationManager already holds through its private
            // fields. The program runs in this process and sees the new value without any file
            // being written.
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Configuration config = (Configuration)configSystem.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configSystem);
            // Only the first old value is kept, so Dispose restores the App.config value even
            // after repeated changes.
            if (!changedAppSettings.ContainsKey(key))
                changedAppSettings[key] = config.AppSettings.Settings[key].Value;
            // The key must already exist in App.config, otherwise Settings[key] is null.
            config.AppSettings.Settings[key].Value = value;
        }

        /// <summary>Copies sample files of tests/data into a folder of the run, D001 renamed to erpCode.</summary>
        public void Receive(string folder, string erpCode, params string[] types)
        {
            if (types.Length == 0)
                types = new[] { "PRODUCT", "RETAILER", "SALE", "PURCHASE", "ADJUSTMENT", "OUTSTANDING", "BILL", "CLOSINGSTOCK", "RETURNS" };
            foreach (string type in types)
                File.Copy(Top + "/tests/data/TORVOLOR_D001_" + type + ".txt", InWork(folder + "/TORVOLOR_" + erpCode + "_" + type + ".txt"));
        }

        /// <summary>Replaces a text in a file of the run.</summary>
        public void Edit(string name, string oldText, string newText)
        {
            File.WriteAllText(InWork(name), File.ReadAllText(InWork(name)).Replace(oldText, newText));
        }

        public string[] Files(string folder)
        {
            // Bare names, sorted, so tests can compare whole arrays.
            return Directory.GetFiles(InWork(folder)).Select(f => System.IO.Path.GetFileName(f)).OrderBy(f => f).ToArray();
        }

        public string Start()
        {
            // A new form on every call. The program runs in this process.
            new MainForm().startProcess();
            return Log();
        }

        /// <summary>
        /// Empty when the program wrote no log today.
        /// </summary>
        public static string Log() { return File.Exists(LogFile) ? File.ReadAllText(LogFile) : ""; }

        public void Dispose()
        {
            // App settings go back before anything else is torn down.
            foreach (KeyValuePair<string, string> setting in changedAppSettings)
                AppSetting(setting.Key, setting.Value);
            if (withDatabase)
                EmptyTables();
            // Removes the work folder only. Logs and Monitoring.db in Bin stay.
            Directory.Delete(Work, true);
        }
    }
}
