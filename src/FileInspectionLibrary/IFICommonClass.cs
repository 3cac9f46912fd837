/*
 * Removes a distributor's data for one file type and date from the database and from a folder, and
 * copies a received file to a backup folder. Each public method catches exceptions and returns a
 * string: empty on success, otherwise a fixed description joined directly to the exception message
 * with no space between them. Database steps go through ExecuteNonQuery, which opens the passed
 * connection if needed and closes it after every statement. Callers therefore find the connection
 * closed after any of these calls.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;

namespace FileInspectionLibrary
{
    /// <summary>
    /// Clean-up steps of the day-wise transaction check. Each returns "" when done,
    /// else "what failed.exception message".
    /// </summary>
    public class IFICommonClass
    {
        /// <summary>
        /// The file type is mapped case-insensitively: IN to Sales, DN to Purchases, OT to
        /// OtherTransaction. Any other type leaves the table name empty, so the statement fails and
        /// the catch returns the failure text.
        /// </summary>
        public string DelTransOfDistributor(string distributorId, string fileType, string date, OdbcConnection conn, string sqlConString)
        {
            string table = "";
            if (fileType.ToUpper() == "IN")
                table = "Sales";
            else if (fileType.ToUpper() == "DN")
                table = "Purchases";
            else if (fileType.ToUpper() == "OT")
                table = "OtherTransaction";
            try
            {
                ExecuteNonQuery(conn, "delete from " + table + " where DistributorId = ? and VoucherDate = ?", distributorId, date);
                // This deletes from the Competition-prefixed table, for example CompetitionSales
                // for IN. It runs as a separate statement with no transaction, so if it fails, the
                // rows already deleted from the first table stay deleted.
                ExecuteNonQuery(conn, "delete from Competition" + table + " where DistributorId = ? and VoucherDate = ?", distributorId, date);
                return "";
            }
            catch (Exception ex)
            {
                return "Delete record from " + table + " table failed." + ex.Message;
            }
        }

        public string DelFromSplitFileInfo(string distributorId, string fileType, string date, string hashCode, OdbcConnection conn, string conString)
        {
            try
            {
                // An empty hash code deletes every row for that distributor, type and date;
                // otherwise only the row with the matching hash is removed.
                if (hashCode == "")
                    ExecuteNonQuery(conn, "delete from SPLITFILEINFO where DISTRIBUTOR = ? and FILETYPE = ? and DATE = ?", distributorId, fileType, date);
                else
                    ExecuteNonQuery(conn, "delete from SPLITFILEINFO where DISTRIBUTOR = ? and FILETYPE = ? and DATE = ? and HASHCODE = ?", distributorId, fileType, date, hashCode);
                return "";
            }
            catch (Exception ex)
            {
                return "Delete record from SPLITFILEINFO table failed." + ex.Message;
            }
        }

        public string DelFileFromFolder(string distributorId, string fileType, string fileDate, string hashCode, string folderPath)
        {
            try
            {
                // With type IN, distributor 42, date X and an empty hash, the pattern is
                // IN_42_X_*.*, which matches every hash and extension. A missing folder throws and
                // is reported through the catch.
                string pattern = fileType + "_" + distributorId + "_" + fileDate + "_" + (hashCode == "" ? "*" : hashCode) + ".*";
                foreach (FileInfo file in new DirectoryInfo(folderPath).GetFiles(pattern))
                {
                    file.Delete();
                }
                return "";
            }
            catch (Exception ex)
            {
                return "Delete file from folder failed." + ex.Message;
            }
        }

        public string CopyFileFromFolder(string distributorId, string fileType, string fileDate, string hashCode, string backupTxtFilePath, string receiveFinalPath, string fullFileName)
        {
            try
            {
                // Copies from the receive folder to the backup folder, keeping the same file name
                // and overwriting any existing copy.
                File.Copy(receiveFinalPath + "/" + fullFileName, backupTxtFilePath + "/" + fullFileName, true);
                return "";
            }
            catch (Exception ex)
            {
                return "Copy file to backup folder failed." + ex.Message;
            }
        }

        private static void ExecuteNonQuery(OdbcConnection conn, string query, params string[] values)
        {
            // Only a Closed connection is opened here; a connection in any other state is used as
            // it is.
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            try
            {
                OdbcCommand cmd = new OdbcCommand(query, conn);
                foreach (string value in values)
                    cmd.Parameters.AddWithValue("?", value);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // The connection is closed even when the command throws, before the exception
                // reaches the caller's catch.
                conn.Close();
            }
        }
    }
}
