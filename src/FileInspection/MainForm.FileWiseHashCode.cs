/*
 * Records each received file in the FileWiseHashCode table, keyed by a hash of its text, and then
 * moves the file to the rejected, inspected or whole-file folder. EntryInFileWiseHashCode first
 * splits the distributor id. It then reads and hashes the file and looks up the hash stored for
 * the same file name and type earlier today. Invalid files get a rejected row and are moved at
 * once. Valid files with new content get a fresh row with size, date-range and monthly sale
 * figures, while identical content reuses the state of the earlier row. Every statement goes
 * through the shared conn1 and SetQueryParameters, so the order of the bound values must follow
 * the order of the ? markers. Several instance flags (IsApprovalRequired, IsDifferentialImport,
 * isNonFWHCImportStart) decide which SQL and which target folder are used.
 */
namespace FileInspection
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reads the file from ReceivePath but copies and deletes it under FOLDERPATH, so both
        /// paths must name the same file. distId may carry a code after an underscore, and a
        /// non-empty code stops the file from being moved. selection is the file-type code stored
        /// in FileType. dtData holds the parsed rows and is used only for the date range and the
        /// sale sums. flagValidFile chooses between the rejected path and the normal path.
        /// </summary>
        private void EntryInFileWiseHashCode(string distId, string filename, string selection, System.Data.DataTable dtData, bool flagValidFile)
        {
            // Stays empty unless distId contains an underscore. An empty distCode is the condition
            // for every file move after the database work.
            string distCode = "";
            
            if (distId.Contains("_"))
            {
                // distCode is taken before distId is cut, because the next line overwrites distId.
                // Only the first underscore splits: "12_AB" gives distCode "AB" and distId "12",
                // and "1_2_3" gives distCode "2_3" and distId "1".
                distCode = distId.Substring(distId.IndexOf("_") + 1);
                distId = distId.Substring(0, distId.IndexOf("_"));
            }

            // When isNonFWHCImportStart is set, no database row is written and only the file move
            // in the else branch runs.
            if (!isNonFWHCImportStart)
            {
                // Any exception inside is logged by the catch below. Statements already executed
                // are not rolled back, because no transaction is used here.
                try
                {
                    // The connection is opened only when it is in the Closed state, so an already
                    // open shared connection is reused as it is.
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                // Padding happens after the split, so only the id part is padded. "12" becomes
                // thirteen zeros followed by "12", and ids of 15 or more characters are unchanged.
                distId = distId.PadLeft(15, '0');
                string fileHashCode = "";
                string fileSize = "";
                string fileContents = "";
                // Both sale figures stay 0 unless the sale-type block below computes them.
                double CM_FileSale = 0.0f;
                double LM_FileSale = 0.0f;


                // Taken now, but Length is read only when the size string is built after the
                // approval procedure runs.
                FileInfo info = new FileInfo(ReceivePath + "/" + filename);

                // This StreamReader constructor also detects a byte order mark, so
                // CurrentEncoding, kept in _Detected, can differ from code page 1252 when the file
                // starts with one.
                using (r = new StreamReader(ReceivePath + "/" + filename, System.Text.Encoding.GetEncoding(1252)))
                {
                    fileContents = r.ReadToEnd();
                    _Detected = r.CurrentEncoding;
                }
                r.Close();
                r.Dispose();

                // The hash is computed over the decoded text, not the raw bytes. Two files whose
                // text decodes the same way therefore get the same hash.
                string strHashCode = getMd5Hash(fileContents);

               // Matches on file name and type only, not on distributor. It keeps rows whose
               // LastImportDate falls on today's calendar day: style 120 cut to 10 characters
               // gives the yyyy-mm-dd part. ExecuteScalar returns the newest such hash because of
               // the ordering.
               System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand("SELECT HASHCODE FROM FileWiseHashCode WHERE FileName = ? and FileType=? and CONVERT(varchar(10),lastimportdate,120) = CONVERT(varchar(10),getdate(),120) order by LastImportDate desc", conn1);
                SetQueryParameters(cmd, filename, selection);

                // ExecuteScalar returns only the first column of the first row.
                var HashCode_db = cmd.ExecuteScalar();

                // An empty result is kept as an empty string. That empty value is what is compared
                // with the new hash further down.
                if (HashCode_db == null || HashCode_db == System.DBNull.Value)
                {
                    fileHashCode = "";
                }
                else
                {
                    // The stored hash is compared as text, so it must be kept in the same string
                    // form that getMd5Hash returns.
                    fileHashCode = HashCode_db.ToString();
                }

                
                //RejectedFile Entry
                if (!flagValidFile)
                {
                    // The distributor name is added once, followed by a colon, and each rejected
                    // type is appended later with a comma. For a name X, rejected IN then OT
                    // builds "X:IN,OT,". The check is a substring test, so a name that already
                    // appears anywhere in the message is not added again.
                    if (!strNotificationMessage.Contains(distName))
                        strNotificationMessage = strNotificationMessage + distName + ":";
                    

                    // Positional insert. The four ? values are file name, hash, padded distId and
                    // selection, and the fifth ? is IsPostDatedData as text. The 13th and 14th
                    // values are 'false' and 'true', the same pair that the metadata update
                    // further down matches as Approved and Rejected.
                    string queryString5 = "insert into FileWiseHashCode values(?,?,?,getdate(),?,null,null,null,null,null,null,null,'false','true',null,null,'false',?,null,null,null)";
                    System.Data.Odbc.OdbcCommand cmd5 = new System.Data.Odbc.OdbcCommand();
                    cmd5.Connection = conn1;
                    cmd5.CommandText = queryString5;
                    SetQueryParameters(cmd5, filename, strHashCode, distId, selection, IsPostDatedData.ToString());
                    cmd5.ExecuteNonQuery();

                    // The comparison ignores case. The name is cut at its first dot, so "a.b.csv"
                    // becomes "a_" + timestamp + "." + FILEEXTENSION. A name with no dot makes
                    // Substring throw, and the outer catch logs it after the rejected row has
                    // already been inserted.
                    if (POSTFIXTIMESTAMP.ToUpper() == "YES")
                    {
                        string filenewname = filename.Substring(0, filename.IndexOf('.')) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + FILEEXTENSION;
                        File.Copy(FOLDERPATH + "/" + filename, RejectedFilePath + "/" + filenewname, true);
                    }
                    else
                        File.Copy(FOLDERPATH + "/" + filename, RejectedFilePath + "/" + filename, true);

                    // Copy with overwrite and then delete acts as a move. The same path string is
                    // removed from the shared list.
                    File.Delete(FOLDERPATH + "/" + filename);
                    list.Remove(FOLDERPATH + "/" + filename);
                    // Each rejected file adds its type code to the message, even when the same
                    // type was already listed.
                    strNotificationMessage = strNotificationMessage + selection + ",";
                }
                else
                {
               // One command object is reused for every statement in the valid-file path.
               // SetQueryParameters clears the old parameters before each new binding.
               System.Data.Odbc.OdbcCommand cmdFileWiseHashCode = new System.Data.Odbc.OdbcCommand();
                    

                
                        // The content differs from the latest hash stored today, or no row exists
                        // today, so a new row is written.
                        if (fileHashCode != strHashCode)
                        {
                            // Takes the size stored on the newest row for this file, distributor
                            // and type from any day. That value becomes the suffix of the new size
                            // text.
                            string queryFileSize = "SELECT top 1 FileSize FROM FileWiseHashCode where filename=? and distributorid=? and FileType=? order by LastImportDate desc ";
                            cmd = new System.Data.Odbc.OdbcCommand(queryFileSize, conn1);
                            SetQueryParameters(cmd, filename, distId, selection);

                            // Null or DBNull means no earlier row exists, and the suffix stays
                            // empty.
                            var fileSize_db = cmd.ExecuteScalar();

                            if (fileSize_db == null || fileSize_db == System.DBNull.Value)
                            {
                                fileSize = "";
                            }
                            else
                            {
                                fileSize = fileSize_db.ToString();
                                // A stored "10KB" becomes " - 10KB". A stored "10KB - 8KB" keeps
                                // only the part after its first dash, giving " - 8KB".
                                if (!fileSize.Contains("-"))
                                {
                                    fileSize = " - " + fileSize;
                                }
                                else
                                {
                                    fileSize = " - " + fileSize.Substring(fileSize.IndexOf('-') + 1).Trim();
                                }
                            }

                            // The date strings are written straight into the insert text. "''"
                            // inserts an empty literal and "NULL" inserts a database null. The
                            // defaults remain for types outside the sale list and when dtData is
                            // null.
                            string LM_DB = "0";
                            string CM_DB = "0";
                            string minDateStr = "''";
                            string maxDateStr= "''";
                            
                        
                            // An empty file writes NULL for both dates.
                            if (fileContents != "")
                            {
                                // A null dtData leaves the "''" defaults and zero sales.
                                if (dtData !=null)
                                {
                                    // A table with no rows writes NULL dates.
                                    if (dtData.Rows.Count > 0)
                                    {
                                        try
                                        {
                                            // Prefix match for IN, OT and DN, and exact match for
                                            // SALE, PURCHASE and ADJUSTMENT. Any other type leaves
                                            // the dates and sales at their defaults.
                                            if (
                                                selection.StartsWith("IN") ||
                                                selection.StartsWith("OT") ||
                                                selection == "SALE" ||
                                                selection.StartsWith("DN") ||
                                                selection == "PURCHASE" ||
                                                selection == "ADJUSTMENT")
                                            {
                                                // Helper columns are added to the caller's table and
                                                // removed again at the end of this block. If
                                                // anything throws before that, the catch logs it and
                                                // the columns stay on the table. The same happens
                                                // when a column with one of these names already
                                                // exists.
                                                dtData.Columns.Add("DateStr", typeof(DateTime));
                                                dtData.Columns.Add("DateStrMonth", typeof(string));
                                                dtData.Columns.Add("SQty", typeof(decimal));

                                                // Each row must have voucherdate and salequantity
                                                // values that parse in the current culture. One bad
                                                // row ends the whole block through the catch.
                                                foreach (System.Data.DataRow newRow in dtData.Rows)
                                                {
                                                    DateTime newDate = new DateTime();
                                                    newRow["DateStr"] = newRow["voucherdate"].ToString();
                                                    newDate = Convert.ToDateTime(newRow["DateStr"]);
                                                    // The month key uses the invariant "MM/yyyy" form,
                                                    // so the filters below can match it as plain text.
                                                    newRow["DateStrMonth"] = newDate.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                                    newRow["SQty"] = decimal.Parse(newRow["salequantity"].ToString());
                                                }

                                                // MIN and MAX over the DateTime helper column come
                                                // back as objects. They are converted through text
                                                // into strCommonDateFormat.
                                                minDateStr = Convert.ToDateTime(dtData.Compute("MIN(DateStr)", "").ToString()).ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                                maxDateStr = Convert.ToDateTime(dtData.Compute("MAX(DateStr)", "").ToString()).ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);

                                                DateTime minSaleData = new DateTime();
                                                DateTime maxSaleData = new DateTime();

                                                // The values are parsed back with
                                                // strCommonDateFormat and formatted again with the
                                                // current culture. Then they are wrapped in single
                                                // quotes, because they go into the SQL text as
                                                // literals.
                                                minSaleData = DateTime.ParseExact(minDateStr, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                                maxSaleData = DateTime.ParseExact(maxDateStr, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                                minDateStr = "'" + minSaleData.ToString(strCommonDateFormat) + "'";
                                                maxDateStr = "'" + maxSaleData.ToString(strCommonDateFormat) + "'";

                                                // The month is padded to two digits to match the
                                                // key: month 3 gives "03/" plus the year.
                                                string filter = "DateStrMonth = '" + DateTime.Today.Month.ToString().PadLeft(2, '0') + "/" + DateTime.Today.Year + "' ";
                                                // Compute returns DBNull when no row matches the
                                                // filter, which turns into an empty string, and the
                                                // sum is then 0.
                                                CM_DB = dtData.Compute("sum(SQty)", filter).ToString();
                                                if (CM_DB != "")
                                                    CM_FileSale = double.Parse(CM_DB);
                                                else
                                                    CM_FileSale = 0.0f;
                                                // AddMonths handles the year change: in January,
                                                // lastMonth is December of the year before, so the
                                                // filter becomes "12/" plus the previous year.
                                                DateTime lastMonth = DateTime.Today.AddMonths(-1);
                                                int tempMonth = lastMonth.Month;
                                                filter = "DateStrMonth = '" + tempMonth.ToString().PadLeft(2, '0') + "/" + lastMonth.Year + "'  ";
                                                LM_DB = dtData.Compute("sum(SQty)", filter).ToString();
                                                if (LM_DB != "")
                                                    LM_FileSale = double.Parse(LM_DB);
                                                else
                                                    LM_FileSale = 0.0f;

                                                // Removing the helper columns gives the caller back
                                                // its table with the original columns.
                                                dtData.Columns.Remove("DateStr");
                                                dtData.Columns.Remove("DateStrMonth");
                                                dtData.Columns.Remove("SQty");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Only the message is logged. The date strings and
                                            // sales keep whatever values were set before the
                                            // failure.
                                            txtToDt.WriteToLogFile("Exception ", ex.Message);
                                        }
                                    }
                                    else
                                    {
                                        // A table that exists but has no rows writes NULL dates.
                                        minDateStr = "NULL";
                                        maxDateStr = "NULL";
                                    }
                                }
                            }
                            else
                            {
                                minDateStr = "NULL";
                                maxDateStr = "NULL";
                            }
 
                            // The two branches differ only in the 13th inserted value: 'false'
                            // when approval is required and 'true' otherwise. That value is the
                            // one the metadata update below filters on.
                            string queryString1 ="";
                                    if (IsApprovalRequired)
                                    {

                                        queryString1 = "insert into FileWiseHashCode values(?,?,?,getdate(),?,null,null,null,null,null," + minDateStr + "," + maxDateStr
                                        + ",'false','false',null,null,'false',?,null,null,null)";


                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString1;
                                        SetQueryParameters(cmdFileWiseHashCode, filename, strHashCode, distId, selection, IsPostDatedData.ToString());
                                        cmdFileWiseHashCode.ExecuteNonQuery();


                                        // After inserting the new row, rows with today's earlier
                                        // hash that have no WinAppImportTime are marked not
                                        // approved. When no row was found today, fileHashCode is
                                        // empty and only rows with an empty hash match.
                                        queryString1 = "update FileWiseHashCode set  Approved='false' where  distributorid=? and FileType=?"
                                            + "  and filename=? and Hashcode = ? and WinAppImportTime is null";


                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString1;
                                        SetQueryParameters(cmdFileWiseHashCode, distId, selection, filename, fileHashCode);
                                        cmdFileWiseHashCode.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        queryString1 = "insert into FileWiseHashCode values(?,?,?,getdate(),?,null,null,null,null,null," + minDateStr + "," + maxDateStr
                                         + ",'true','false',null,null,'false',?,null,null,null)";


                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString1;
                                        SetQueryParameters(cmdFileWiseHashCode, filename, strHashCode, distId, selection, IsPostDatedData.ToString());
                                        cmdFileWiseHashCode.ExecuteNonQuery();


                                        queryString1 = "update FileWiseHashCode set  Approved='false' where  distributorid=? and FileType=?"
                                            + "  and filename=? and Hashcode = ? and WinAppImportTime is null";


                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString1;
                                        SetQueryParameters(cmdFileWiseHashCode, distId, selection, filename, fileHashCode);
                                        cmdFileWiseHashCode.ExecuteNonQuery();
                                    }

                                    // Called with distId, selection, the new hash and the file
                                    // name, in that order. CommandTimeout 0 means no time limit,
                                    // and it stays 0 for the later statements on this command.
                                    queryString1 = "exec [prUpdateFileImportApproval]  ?,?,?,?";
                                    cmdFileWiseHashCode.CommandText = queryString1;
                                    SetQueryParameters(cmdFileWiseHashCode, distId, selection, strHashCode, filename);
                                    cmdFileWiseHashCode.CommandTimeout = 0;
                                    cmdFileWiseHashCode.ExecuteNonQuery();

                                    // Integer division truncates. 1,500,000 bytes goes to 1464 and
                                    // then to 1, which gives "1MB". 1023 bytes stays "1023B". A
                                    // long file length stays within the EB index.
                                    string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

                                    int order = 0;

                                    long FileBytes = info.Length;

                                    while (FileBytes >= 1024)
                                    {
                                        order++;
                                        FileBytes = FileBytes / 1024;
                                    }

                                    string queryMetaData = "";
                                    // Finds the row inserted above by its flag state. Approved is
                                    // 'false' when approval is required and 'true' otherwise, with
                                    // Rejected 'false' and no import time in both cases.
                                    if (IsApprovalRequired)
                                    {
                                        queryMetaData = "update FileWiseHashCode set fileSize=?, LM_FileSale=?, CM_FileSale=?"
                                                + " where filename=? and hashcode=?"
                                                + " and distributorid=? and FileType=? and Approved='false' and Rejected='false' and WinAppImportTime is null";

                                    }
                                    else
                                    {
                                        queryMetaData = "update FileWiseHashCode set fileSize=?, LM_FileSale=?, CM_FileSale=?"
                                               + " where filename=? and hashcode=?"
                                               + " and distributorid=? and FileType=? and Approved='true' and Rejected='false' and WinAppImportTime is null";

                                    }
                                    cmdFileWiseHashCode.Connection = conn1;
                                    cmdFileWiseHashCode.CommandText = queryMetaData;
                                    // The values follow the ? order: size text, last-month sale,
                                    // current-month sale, file name, new hash, distId and type. A
                                    // current file of 1MB after an earlier row of 900KB stores
                                    // "1MB - 900KB".
                                    SetQueryParameters(cmdFileWiseHashCode, FileBytes.ToString() + sizes[order] + fileSize, LM_FileSale, CM_FileSale, filename, strHashCode, distId, selection);
                                    cmdFileWiseHashCode.ExecuteNonQuery();

                                    // Takes the newest hash for this file and type from an earlier
                                    // day whose row was imported, meaning WinAppImportTime is set.
                                    // The distributor is not part of the match.
                                    cmd = new System.Data.Odbc.OdbcCommand("SELECT top 1 HASHCODE FROM FileWiseHashCode WHERE FileName = ? and FileType=?"
                                        + " and CONVERT(varchar(10),lastimportdate,120) < CONVERT(varchar(10),getdate(),120) and WinAppImportTime is not null order by LastImportDate desc", conn1);
                                    SetQueryParameters(cmd, filename, selection);

                                    // The earlier fileHashCode is overwritten here. It is no
                                    // longer used in this branch.
                                    HashCode_db = cmd.ExecuteScalar();
                                    if (HashCode_db == null || HashCode_db == System.DBNull.Value)
                                    {
                                        fileHashCode = "";
                                    }
                                    else
                                    {
                                        fileHashCode = HashCode_db.ToString();
                                    }

                                    // Splitting happens only when the content differs from the
                                    // last imported version.
                                    if (fileHashCode != strHashCode)
                                    {
                                        if (returnPeriodFlag)
                                        {
                                            if (IsDifferentialImport)
                                            {
                                                // The split needs returnPeriodFlag,
                                                // IsDifferentialImport and SPLITFILEPERIOD equal to
                                                // "DAY" all at once.
                                                if (SPLITFILEPERIOD == "DAY")
                                                {

                                                    // These are exact matches, unlike the prefix test
                                                    // used for the sale sums. A type such as "IN01" gets
                                                    // sale figures but is not split, and any code not
                                                    // listed here is never split.
                                                    if (selection == "AD")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLRetailer, selection);
                                                    if (selection == "PR")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLProduct, selection);
                                                    if (selection == "IN" || selection == "OT")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLSales, selection);
                                                    if (selection == "DN")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLPurchase, selection);
                                                    if (selection == "OS")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLOutstanding, selection);
                                                    if (selection == "CL")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLClosingStock, selection);
                                                    if (selection == "RT")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLReturn, selection);
                                                    if (selection == "CP")
                                                        splitFileDaywiseNewNaming(FOLDERPATH, filename, validName, dtXMLCompanyPurchase, selection);
                                                }

                                            }
                                        }
                                    }
                                    // A non-empty distCode leaves the file in FOLDERPATH. Without
                                    // approval and with differential import the file goes to the
                                    // whole-file folder, and otherwise to the inspected folder.
                                    if (distCode == "")
                                    {
                                        if (!IsApprovalRequired && IsDifferentialImport)
                                        {
                                            // The move is skipped when the file is no longer at
                                            // FOLDERPATH.
                                            if (File.Exists(FOLDERPATH + "/" + filename))
                                            {
                                                File.Copy(FOLDERPATH + "/" + filename, WHOLEFILEFOLDERPATH + "/" + filename, true);
                                                File.Delete(FOLDERPATH + "/" + filename);
                                                list.Remove(FOLDERPATH + "/" + filename);
                                            }
                                        }
                                        else
                                        {
                                            if (File.Exists(FOLDERPATH + "/" + filename))
                                            {
                                                File.Copy(FOLDERPATH + "/" + filename, InspectedFilePath + "/" + filename, true);
                                                File.Delete(FOLDERPATH + "/" + filename);
                                                list.Remove(FOLDERPATH + "/" + filename);
                                            }
                                        }
                                    }
                        }
                        else
                        {
                            //FileContents is same, exact match
                            string queryHashCode = "SELECT WinAppImportTime FROM FileWiseHashCode WHERE distributorid=? and FileType=?  and filename=? and HashCode=? order by LastImportDate desc";
                            // Same content as today's latest row. The newest row with this hash is
                            // checked for whether it has already been imported.
                            cmd = new System.Data.Odbc.OdbcCommand(queryHashCode, conn1);
                            SetQueryParameters(cmd, distId, selection, filename, fileHashCode);

                            var WinAppImportTime = cmd.ExecuteScalar();


                            // Not imported yet. The Rejected flag of that newest row decides what
                            // happens next.
                            if (WinAppImportTime == null || WinAppImportTime == System.DBNull.Value)
                            {
                                string queryString = "";

                                //Rejected Previous entry
                                queryHashCode = "SELECT Rejected FROM FileWiseHashCode WHERE distributorid=? and FileType=?  and filename=? and HashCode=? order by LastImportDate desc";
                                cmd = new System.Data.Odbc.OdbcCommand(queryHashCode, conn1);
                                SetQueryParameters(cmd, distId, selection, filename, fileHashCode);

                                // Null or DBNull skips every write below, so nothing changes in
                                // the table.
                                var Rejected = cmd.ExecuteScalar();


                                if (Rejected != null && Rejected != System.DBNull.Value)
                                {

                                    // bool.Parse accepts "True" and "False" in any letter case, so
                                    // both a bit column and the text "true" or "false" are
                                    // handled.
                                    if (bool.Parse(Rejected.ToString()) == true)
                                    {

                                        // A previously rejected upload is copied from its newest
                                        // rejected, unimported row into a new row with the current
                                        // date. Its flags are reset according to the approval
                                        // mode, and IsPostDatedData is stored in place of the old
                                        // value.
                                        if (IsApprovalRequired)
                                        {

                                            queryString = "insert into FileWiseHashCode " +
                                                    "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                    "'false', 'false', null,null,'false',? ,null,null,null " +
                                                    "from FilewiseHashCode where filename=? and hashcode=?"
                                                    + " and Distributorid=? and FileType=? and Rejected='true' and WinAppImportTime is null order by LastImportDate desc";

                                        }
                                        else
                                        {

                                            queryString = "insert into FileWiseHashCode " +
                                                   "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                  "'true', 'false', null,null,'false',? ,null,null,null " +
                                                   "from FilewiseHashCode where filename=? and hashcode=?"
                                                   + " and Distributorid=? and FileType=?  and Rejected='true' and WinAppImportTime is null order by LastImportDate desc";

                                        }

                                        // IsPostDatedData comes first because its ? sits in the
                                        // select list, before the four ? markers in the where
                                        // clause.
                                        SetQueryParameters(cmdFileWiseHashCode, IsPostDatedData.ToString(), filename, strHashCode, distId, selection);

                                    }
                                    else
                                    {
                                        // Not rejected: only pending rows with this hash whose
                                        // LastImportDate lies within the last day get a new date.
                                        // Without approval they are also marked approved.
                                        if (IsApprovalRequired)
                                        {

                                            queryString = "update FileWiseHashCode set LastImportDate = getdate() where  distributorid=? and FileType=?"
                                           + "  and filename=? and Hashcode = ? and WinAppImportTime is null and LastImportDate > getdate()-1";
                                        }
                                        else
                                        {
                                            queryString = "update FileWiseHashCode set LastImportDate = getdate(), Approved='true' where  distributorid=? and FileType=?"
                                            + "  and filename=? and Hashcode = ? and WinAppImportTime is null and LastImportDate > getdate()-1";

                                        }

                                        SetQueryParameters(cmdFileWiseHashCode, distId, selection, filename, fileHashCode);
                                    }

                                    // Runs once for both the rejected and the not-rejected case,
                                    // with the parameters bound above.
                                    cmdFileWiseHashCode.Connection = conn1;
                                    cmdFileWiseHashCode.CommandText = queryString;
                                    cmdFileWiseHashCode.ExecuteNonQuery();

                                }
                            }
                            else
                            {
                                string queryString = "";

                                // Already imported: the HasPostDatedData flag of the newest row
                                // decides how the imported row is copied.
                                queryHashCode = "SELECT HasPostDatedData FROM FileWiseHashCode WHERE distributorid=? and FileType=?  and filename=? and HashCode=? order by LastImportDate desc";
                                cmd = new System.Data.Odbc.OdbcCommand(queryHashCode, conn1);
                                SetQueryParameters(cmd, distId, selection, filename, fileHashCode);
                                var HasPostDatedData = cmd.ExecuteScalar();

                                // Null or DBNull inserts nothing.
                                if (HasPostDatedData != null && HasPostDatedData != System.DBNull.Value)
                                {
                                    // Post-dated data: the last imported row is copied with the
                                    // 17th value set to 'false', and the 13th value depends on the
                                    // approval mode.
                                    if (bool.Parse(HasPostDatedData.ToString()) == true)
                                    {
                                        if (IsApprovalRequired)
                                        {
                                            queryString = "insert into FileWiseHashCode " +
                                                    "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                    "'false', 'false', null,null,'false',? ,null,null,null " +
                                                    "from FilewiseHashCode where filename=? and hashcode=?"
                                                    + " and Distributorid=? and FileType=? and WinAppImportTime is not null order by LastImportDate desc";
                                        }
                                        else
                                        {
                                            queryString = "insert into FileWiseHashCode " +
                                                   "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                  "'true', 'false', null,null,'false',? ,null,null,null " +
                                                   "from FilewiseHashCode where filename=? and hashcode=?"
                                                    + " and Distributorid=? and FileType=? and WinAppImportTime is not null order by LastImportDate desc";
                                        }

                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString;
                                        SetQueryParameters(cmdFileWiseHashCode, IsPostDatedData.ToString(), filename, strHashCode, distId, selection);
                                        cmdFileWiseHashCode.ExecuteNonQuery();

                                    }
                                    else
                                    {
                                        // No post-dated data: both modes insert 'true' as the 13th
                                        // and the 17th value, so the approval mode makes no
                                        // difference here.
                                        if (IsApprovalRequired)
                                        {
                                            queryString = "insert into FileWiseHashCode " +
                                                    "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                    "'true', 'false', null,null,'true',? ,null,null,null " +
                                                    "from FilewiseHashCode where filename=? and hashcode=?"
                                                    + " and Distributorid=? and FileType=? and WinAppImportTime is not null order by LastImportDate desc";
                                        }
                                        else
                                        {
                                            queryString = "insert into FileWiseHashCode " +
                                                    "select top 1 Filename, HashCode, Distributorid, getdate(), " +
                                                    "FileType, FileSize, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, MinDate, MaxDate, " +
                                                    "'true', 'false', null,null,'true',? ,null,null,null " +
                                                    "from FilewiseHashCode where filename=? and hashcode=?"
                                                    + " and Distributorid=? and FileType=? and WinAppImportTime is not null order by LastImportDate desc";
                                        }

                                        cmdFileWiseHashCode.Connection = conn1;
                                        cmdFileWiseHashCode.CommandText = queryString;
                                        SetQueryParameters(cmdFileWiseHashCode, IsPostDatedData.ToString(), filename, strHashCode, distId, selection);
                                        cmdFileWiseHashCode.ExecuteNonQuery();
                                    }
                                }
                            }


                            // The same move rule as after a changed-content upload, applied to
                            // identical content.
                            if (distCode == "")
                            {
                                if (!IsApprovalRequired && IsDifferentialImport)
                                {
                                    if (File.Exists(FOLDERPATH + "/" + filename))
                                    {
                                        File.Copy(FOLDERPATH + "/" + filename, WHOLEFILEFOLDERPATH + "/" + filename, true);
                                        File.Delete(FOLDERPATH + "/" + filename);
                                        list.Remove(FOLDERPATH + "/" + filename);
                                    }
                                }
                                else
                                {
                                    if (File.Exists(FOLDERPATH + "/" + filename))
                                    {
                                        File.Copy(FOLDERPATH + "/" + filename, InspectedFilePath + "/" + filename, true);
                                        File.Delete(FOLDERPATH + "/" + filename);
                                        list.Remove(FOLDERPATH + "/" + filename);
                                    }
                                }

                            }

                        }
                    }                
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. Rows written and files moved before
                    // the failure stay as they are.
                    txtToDt.WriteToLogFile("EntryInFileWiseHashCode Error ", ex.Message);
                }
                finally
                {
                    // Runs after every attempt through the database path, whether it succeeded or
                    // failed. It does not run on the isNonFWHCImportStart path.
                    OnApplicationExit(null, null);
                }
            }
            else
            {
                // No database work on this path. The file is still moved by the same distCode,
                // approval and differential rules.
                if (distCode == "")
                {
                    if (!IsApprovalRequired && IsDifferentialImport)
                    {
                        if (File.Exists(FOLDERPATH + "/" + filename))
                        {
                            File.Copy(FOLDERPATH + "/" + filename, WHOLEFILEFOLDERPATH + "/" + filename, true);
                            File.Delete(FOLDERPATH + "/" + filename);
                            list.Remove(FOLDERPATH + "/" + filename);
                        }
                    }
                    else
                    {
                        if (File.Exists(FOLDERPATH + "/" + filename))
                        {
                            File.Copy(FOLDERPATH + "/" + filename, InspectedFilePath + "/" + filename, true);
                            File.Delete(FOLDERPATH + "/" + filename);
                            list.Remove(FOLDERPATH + "/" + filename);
                        }
                    }

                    
                }
            }


        }

        /// <summary>
        /// Clears the command's parameters and adds each value in order under the name "?". ODBC
        /// binds by position, so the values must be passed in the order their ? markers appear in
        /// the command text. For example, the five values at each insert match its five ? markers.
        /// </summary>
        private static void SetQueryParameters(System.Data.Odbc.OdbcCommand command, params object[] values)
        {
            command.Parameters.Clear();
            foreach (object value in values)
                command.Parameters.AddWithValue("?", value);
        }
    }
}
