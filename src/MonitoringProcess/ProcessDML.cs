using System;
using Mono.Data.Sqlite;

namespace MonitoringProcess
{
    /// <summary>
    /// Writes process monitoring entries into the SQLite database of SQLiteConnectionString.
    /// </summary>
    public class ProcessDML
    {
        /// <summary>
        /// Id of the last row this instance inserted. An update before any insert targets Id 0,
        /// which autoincrement never assigns, so it changes nothing.
        /// </summary>
        long lastEntryId = 0;

        public void AddEntryInMonitoringDatabase(string connectionString, string companyAlias, int processId, string logFilePath, string logFileName,
            string entryType, string message, string status, double estimatedTimeStartSpan, string processName, string folderPath, string clientAlias, string project)
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                // Runs on every call so the first insert into a fresh database finds the table.
                SqliteCommand cmd = new SqliteCommand("create table if not exists ProcessMonitoring (Id integer primary key autoincrement, CompanyAlias text, ProcessId integer, " +
                    "LogFilePath text, LogFileName text, EntryType text, Message text, Status text, EstimatedTimeStartSpan real, ProcessName text, FolderPath text, " +
                    "ClientAlias text, Project text, StartTime text, EndTime text)", conn);
                cmd.ExecuteNonQuery();

                cmd = new SqliteCommand("insert into ProcessMonitoring (CompanyAlias, ProcessId, LogFilePath, LogFileName, EntryType, Message, Status, EstimatedTimeStartSpan, " +
                    "ProcessName, FolderPath, ClientAlias, Project, StartTime) values (?,?,?,?,?,?,?,?,?,?,?,?,?)", conn);
                // Values bind to the ? placeholders by position and must follow the column order.
                // StartTime is local time as text, e.g. "05/Nov/2026 03:40 PM".
                foreach (object value in new object[] { companyAlias, processId, logFilePath, logFileName, entryType, message, status, estimatedTimeStartSpan,
                    processName, folderPath, clientAlias, project, DateTime.Now.ToString("dd/MMM/yyyy hh:mm tt") })
                {
                    cmd.Parameters.Add(new SqliteParameter { Value = value });
                }
                cmd.ExecuteNonQuery();
                // last_insert_rowid is per connection, so it must run on this connection before it
                // closes.
                lastEntryId = (long)new SqliteCommand("select last_insert_rowid()", conn).ExecuteScalar();
            }
        }

        public void executeUpdateNonQuery(string connectionString, ProcessEntity processEntity)
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                SqliteCommand cmd = new SqliteCommand("update ProcessMonitoring set EndTime = ? where Id = ?", conn);
                cmd.Parameters.Add(new SqliteParameter { Value = processEntity.EndTime });
                cmd.Parameters.Add(new SqliteParameter { Value = lastEntryId });
                cmd.ExecuteNonQuery();
            }
        }
    }
}
