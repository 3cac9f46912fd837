/*
 * Validates and splits distributor data files read from CSV, and reports results by mail.
 * validateOSFileCSV checks a file against column definitions in dtCommon (WIDTH, DATATYPE,
 * REQUIRED), stores the parsed table in dtOUTSTANDING on success and appends problems to
 * MailErrorBody. splitFileDaywiseNewNamingBILL writes copies into VERIFIEDFOLDERPATH named by
 * selection, distributor, date and a content hash. sendMail delivers an HTML message over SMTP,
 * while AddEntryInPendingXMLFile records the same details as an entry in a pending-mail XML file.
 * The methods share form fields such as txtToDt, the separator and date-format settings and the
 * SMTP settings, and each read path calls txtToDt's ini creation before its CSV reader.
 */
using CLImport;
using FileInspectionLibrary;
using MonitoringProcess;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace FileInspection
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns true only when the file decodes as Windows-1252, parses into a table, has a CODE
        /// value on each checked row and has no blank value in any column that dtCommon marks
        /// REQUIRED. On success the parsed table becomes dtOUTSTANDING. Blank required values are
        /// also appended to MailErrorBody for the error mail.
        /// </summary>
        public bool validateOSFileCSV(string FOLDERPATH, string customer, string filename, DataTable dtCommon, string strFileType)
        {
            int lineCount = 0;
            bool returnVal = true;
            // VERIFYINTEGER is rebuilt on every call, so the positions of INTEGER columns always
            // match the dtCommon passed in.
            VERIFYINTEGER = "";
            for (int i = 0; i < dtCommon.Rows.Count; i++)
            {
                lineCount += int.Parse(dtCommon.Rows[i]["WIDTH"].ToString());
                // Row positions of dtCommon are used as column positions, so dtCommon rows must
                // follow the file's column order.
                if (dtCommon.Rows[i]["DATATYPE"].ToString() == "INTEGER")
                    VERIFYINTEGER = VERIFYINTEGER + Convert.ToString(i) + ",";
            }
            // A trailing comma is always appended, so the split ends with an empty entry; with
            // INTEGER columns at rows 0 and 2 the text is "0,2," and the array is {"0","2",""}.
            strArrVERIFYINTEGER = VERIFYINTEGER.Split(',');

            // The ini setup for the selected file type runs before ReadCSVToTable so the reader
            // sees the matching layout; any other strFileType skips it.
            if (strFileType == "OS")
                txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);
            else if (strFileType == "CL")
                txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
            DataTable dt = new DataTable();

            string encodingName = "";
            string s;
            // The StreamReader constructor with an explicit encoding still looks for a byte order
            // mark, so after ReadToEnd CurrentEncoding reports the encoding actually used; the
            // text itself is discarded.
            using (r = new StreamReader(FOLDERPATH + "/" + filename,
                Encoding.GetEncoding(1252)))
            {
                s = r.ReadToEnd();
                // It returns the encoding used to decode and encode the data in the current instance:
                _Detected = r.CurrentEncoding;
                encodingName = _Detected.WebName;
            }
            r.Close();
            r.Dispose();
            s = "";

            txtToDt.delimiter = COLUMNSEPARATOR;
            // Only a file whose detected encoding name equals "Windows-1252" is parsed; any other
            // name leaves dt null and leads to the Unicode log message below.
            if (encodingName == "Windows-1252")
            {
                dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, strFileType, DISTDATEFORMAT);
            }
            else
            { 
                dt= null; 
            }

            if (dt != null)
            {
                // The outer loop walks the defined columns and the inner loop walks data rows, so
                // column c of dt is checked against row c of dtCommon.
                for (int c = 0; c < dtCommon.Rows.Count; c++)
                {
                    for (int r1 = 0; r1 < dt.Rows.Count; r1++)
                    {
                        bool ContinueToNext = true;
                        // A row with an empty CODE fails the whole file and stops scanning the
                        // remaining rows for this column.
                        if (dt.Rows[r1]["CODE"].ToString() == "")
                        {
                            ContinueToNext = false;
                            returnVal = false;
                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "CODE is blank at row= " + Convert.ToString(r1 + 1));
                            break;
                        }
                        if (ContinueToNext)
                        {
                            if (dt.Rows[r1][c].ToString().Trim() == "" && dtCommon.Rows[c]["REQUIRED"].ToString() == "YES")
                            {
                                // Row numbers in this message are the zero-based index plus two,
                                // so the first data row is reported as row 2.
                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Required data in " + filename + " is blank at column=" + dt.Columns[c].ColumnName + " : row= " + Convert.ToString(r1 + 2));
                                // Messages are separated with an HTML line break because the mail
                                // body is sent as HTML.
                                MailErrorBody = MailErrorBody + distName + ": Required data in " + filename + " is blank at column=" + dt.Columns[c].ColumnName + " : row= " + Convert.ToString(r1 + 2) + " <br/> ";
                                returnVal = false;
                                break;
                            }
                        }
                        if (returnVal == false)
                        {
                            break;
                        }
                    }
                }
               
                // dtOUTSTANDING is replaced only when every check passed, so a failed file leaves
                // the previous table in place.
                if (returnVal == true)
                {
                    dtOUTSTANDING = dt;
                }
            }
            else
            {
                // A null table with the expected encoding means the CSV reader could not produce a
                // table; otherwise the log records the detected encoding name.
                if (encodingName == "Windows-1252")
                {
                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + " ");
                    returnVal = false;
                }
                else
                {
                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + ", with Unicode characters and encoding = " + encodingName);
                    returnVal = false;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns false when str is null or contains any character of the Unicode Control
        /// category, which includes tab, carriage return and line feed. The filename argument is
        /// used only in log messages.
        /// </summary>
        public bool isAlpha(string str, string filename)
        {
            int lineCount = 0;
            if (str == null)
            {
                return false;
            }
            else
            {
                int length = str.Length;
                for (int i = 0; i < length; i++)
                {
                    UnicodeCategory type = UnicodeCategory.UppercaseLetter;
                    type = char.GetUnicodeCategory(str, i);

                    // Each control character writes its own log line, so a string with three of
                    // them logs three snippets before returning false.
                    if (type.ToString() == "Control")
                    {

                        lineCount++;
                        // The snippet starts up to five characters before the bad character and is
                        // at most 20 long; for i = 3 in a 10-character string, start = 0 and the
                        // length is 10.
                        int start = Math.Max(0, i - 5);
                        txtToDt.WriteToLogFile("Invalid Character in " + filename, " " + str.Substring(start, Math.Min(20, length - start)));
                    }
                }

                if (lineCount > 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Joins the trimmed cells of each row with no separator and puts a comma after each row,
        /// so rows ("A ","1") and ("B","2") give "A1,B2,". A null or empty table gives an empty
        /// string.
        /// </summary>
        public static string ConvertDataTableToString(DataTable dt)
        {
            StringBuilder strValue = new StringBuilder();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (j < dt.Columns.Count - 1)
                        {
                            strValue.Append(dt.Rows[r][j].ToString().Trim());
                        }
                        else if (j == dt.Columns.Count - 1)
                        {
                            strValue.Append(dt.Rows[r][j].ToString().Trim());
                        }
                    }
                    strValue.Append(",");
                }
                return strValue.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Sends body as an HTML mail to one address or a comma-separated list. An empty body sends
        /// nothing and returns true, and missing SMTP credentials are logged but also return true.
        /// It returns false only when building or sending the message throws.
        /// </summary>
        public bool sendMail(string emailId, string fullFilePath, string reportTitle, string body)
        {
            try
            {
                if (body != "")
                {
                    if (reportTitle == "")
                        reportTitle = "Error Report";
                    txtToDt.WriteToLogFile("LOG File Mail Body - ", body);
                    if ((SMTPUSERID != "") && (SMTPPWD != ""))
                    {
                        MailMessage mailMessageObj = new MailMessage();

                        // Each comma-separated part becomes its own recipient; an invalid part
                        // throws from MailAddress and ends in the outer catch.
                        if (emailId.Contains(","))
                        {
                            string[] emailIdArr = emailId.Split(',');
                            for (int cntEmail = 0; cntEmail < emailIdArr.Length; cntEmail++)
                            {
                                mailMessageObj.To.Add(new MailAddress(emailIdArr[cntEmail], ""));
                            }
                        }
                        else
                            mailMessageObj.To.Add(new MailAddress(emailId, "")); 
                        // The SMTP user name is also the sender address, so it must be a valid
                        // mail address.
                        mailMessageObj.From = new MailAddress(SMTPUSERID, "");
                        mailMessageObj.Subject = reportTitle;
                        mailMessageObj.Body = body;
                        mailMessageObj.IsBodyHtml = true; //True her, we r sending HTML file with body

                        var smtp = new System.Net.Mail.SmtpClient();
                        smtp.UseDefaultCredentials = false; // to get rid of error "SMTP server requires a secure connection or the client was not authenticated"
                        // UseDefaultCredentials is set before Credentials, because setting it
                        // afterwards to false would clear the credentials just assigned.
                        smtp.Credentials = new System.Net.NetworkCredential(SMTPUSERID, SMTPPWD);

                        //Set the port for sending mails
                        smtp.Port = int.Parse(SMTPSERVERPORT);

                        //Set smtp server
                        smtp.Host = SMTPSERVER;
                        smtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                        smtp.EnableSsl = true;
                        // Send failures are caught here so they are logged with the full
                        // exception; the finally block disposes the message and client on both
                        // success and failure.
                        try
                        {
                            smtp.Send(mailMessageObj);
                            txtToDt.WriteToLogFile("LOG File Mail Sent Succesufully to ", emailId + " at " + DateTime.Now);
                        }
                        catch (Exception mailCatch)
                        {
                            txtToDt.WriteToLogFile(mailCatch.ToString(), emailId + " at " + DateTime.Now);
                            return false;
                        }
                        finally
                        {
                            mailMessageObj.Dispose();
                            smtp.Dispose();
                        }
                    }
                    else
                    {
                        txtToDt.WriteToLogFile("Credentials Missing ", System.DateTime.Now.ToString());
                    }

                }
                return true;
            }
            catch (Exception exc)
            {
                // The inner exception is logged when present because it usually carries the
                // specific cause behind the outer error.
                Exception cause = exc.InnerException ?? exc;
                txtToDt.WriteToLogFile("Error Mail Not Sent to " + emailId + " at " + System.DateTime.Now, cause.ToString());
                txtToDt.WriteToAppLogFile("Error  Mail Not Sent to " + emailId + " at " + System.DateTime.Now, cause.Message);
                return false;
            }
        }



                /// <summary>
                /// Queues a mail instead of sending it: the recipient, subject and HTML body are
                /// stored as a pending entry through insertXmlNodePendingMail at SAPLMAILERPATH. An
                /// empty body writes nothing and returns true. Any exception is logged and returns
                /// false.
                /// </summary>
                public bool AddEntryInPendingXMLFile(string emailId, string fullFilePath, string reportTitle, string body)
        {
            try
            {
                if (body != "")
                {
                    if (reportTitle == "")
                        reportTitle = "Error Report";

                    CLImport.ImportXmlData.PenddingXml objPenddingXml = new CLImport.ImportXmlData.PenddingXml();
                    CLImport.ImportXmlData objImportXmlData = new CLImport.ImportXmlData();

                    // A new GUID gives each queued entry a unique ID, even when the same report is
                    // queued twice.
                    objPenddingXml.ID = Guid.NewGuid().ToString(); // to have unique id for each mail
                    // The schedule time is the current local time formatted with the current
                    // culture.
                    objPenddingXml.ScheduledDateTime = (DateTime.Now).ToString();
                    objPenddingXml.MailForm = SMTPUSERID;
                    objPenddingXml.MailTo = emailId;
                    objPenddingXml.MailCC = "";
                    objPenddingXml.MailBCC = "";
                    objPenddingXml.MailImportance = "NORMAL";
                    objPenddingXml.MailSubjet = reportTitle;
                    objPenddingXml.MailBody = body;
                    // MailAs "BODY" with empty attachment and zip fields means the content travels
                    // only in MailBody.
                    objPenddingXml.MailAs = "BODY";
                    objPenddingXml.MailBodyFormat = "HTML";
                    objPenddingXml.MailAttachmentsPath = "";
                    objPenddingXml.SentOn = "";
                    objPenddingXml.ZipAttachement = "";
                    txtToDt.WriteToLogFile("LOG File Mail Body - ", body);
                    txtToDt.WriteToLogFile("Befor write mail details in Pending.xml file - ", "");
                    objImportXmlData.insertXmlNodePendingMail(SAPLMAILERPATH, objPenddingXml);
                    txtToDt.WriteToLogFile("After write mail details in Pending.xml file - ", "");
                }
                return true;
            }
            catch (Exception exc)
            {
                Exception cause = exc.InnerException ?? exc;
                txtToDt.WriteToLogFile("Error Mail Not Sent to " + emailId + " at " + System.DateTime.Now, cause.ToString());
                txtToDt.WriteToAppLogFile("Error  Mail Not Sent to " + emailId + " at " + System.DateTime.Now, cause.Message);
                return false;
            }
        }


        /// <summary>
        /// Yields each calendar day from from to thru inclusive, ignoring the time of day; 30 Jan
        /// 10:00 to 1 Feb 08:00 gives 30 Jan, 31 Jan and 1 Feb. If from is after thru it yields
        /// nothing.
        /// </summary>
        public IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
        {
            for (var day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
                yield return day;
        }

        /// <summary>
        /// Does anything only when FILETYPE is CSV. For selection "BL" it writes one fixed-width
        /// file per voucher day between the earliest and latest voucher date. For any other
        /// selection it copies the whole source .txt file once under today's date. Output names
        /// have the form selection_distributor_yyyyMMdd_hash.txt, and filename must contain a dot.
        /// </summary>
        private void splitFileDaywiseNewNamingBILL(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection)
        {
            if (FILETYPE.ToUpper() == "CSV")
            {
                FileStream fileStream;
                string DataLineCreated = "";
                string encodingName = "";
                string _md5Str = "";
                string finalName = "";

                txtToDt.WriteToLogFile("splitFileDaywiseNewNamingBILL ", " called ");
                if (selection == "OS") txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                if (selection == "CL") txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                DataTable dt = new DataTable();

                // Read complete file using streamreader

                string s;
                // As in validateOSFileCSV, this read exists only to learn the detected encoding;
                // the text is discarded.
                using (r = new StreamReader(FOLDERPATH + "/" + filename,
                    Encoding.GetEncoding(1252)))
                {
                    s = r.ReadToEnd();
                    // It returns the encoding used to decode and encode the data in the current instance:
                    _Detected = r.CurrentEncoding;
                    encodingName = _Detected.WebName;
                }
                r.Close();
                r.Dispose();
                s = "";
                // Unlike validation, a file in another encoding is still processed, using the
                // Unicode reader.
                if (encodingName == "Windows-1252")
                {
                    dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, selection,DISTDATEFORMAT);

                }
                else
                {
                    dt = txtToDt.ReadCSVToTableUNICODE(FOLDERPATH, filename, selection,DISTDATEFORMAT);
                }

                if (selection == "BL")
                {
                    // Up to three leading rows lacking a voucher number or date are dropped, but
                    // only when the table has more than two rows, so short files keep their first
                    // rows.
                    if (dt.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dt.Rows.Count > 0)
                                if (dt.Rows[0]["Vouchernumber"].ToString() == "" || dt.Rows[0]["VoucherDate"].ToString() == "")
                                    dt.Rows.Remove(dt.Rows[0]);
                        }

                    }

                    // Up to three trailing rows lacking a voucher number or date are removed from
                    // the end of the table.
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dt.Rows.Count > 0)
                                if (dt.Rows[dt.Rows.Count - 1]["Vouchernumber"].ToString() == "" || dt.Rows[dt.Rows.Count - 1]["VoucherDate"].ToString() == "")
                                    dt.Rows.Remove(dt.Rows[dt.Rows.Count - 1]);
                        }

                    }

                    // Cuts the name at the first dot, so "a.b.csv" becomes "a"; a name without a
                    // dot makes Substring throw.
                    filename = filename.Substring(0, filename.IndexOf('.'));

                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    if (dt.Rows.Count > 0)
                    {
                        // A temporary DateTime column allows MIN and MAX through Compute; it is
                        // removed again before the rows are written so column positions still
                        // match dtCommon.
                        dt.Columns.Add("DateStr", typeof(DateTime));
                        foreach (DataRow row in dt.Rows)
                        {
                            // voucherdate is read by fixed positions as dd?MM?yyyy; "05/03/2024"
                            // gives day 5, month 3, year 2024.
                            DateTime orderDate = new DateTime(
                            Convert.ToInt32(row["voucherdate"].ToString().Substring(6, 4), 10),// year
                            Convert.ToInt32(row["voucherdate"].ToString().Substring(3, 2), 10),// month
                            Convert.ToInt32(row["voucherdate"].ToString().Substring(0, 2), 10)// day
                            );
                            row["DateStr"] = orderDate;
                        }
                        DateTime date = Convert.ToDateTime(dt.Compute("MIN(DateStr)", "").ToString());
                        // The min and max dates are formatted and parsed back with the current
                        // culture, so both steps must agree on month names.
                        string mindate = date.ToString("dd/MMM/yyyy");
                        date = Convert.ToDateTime(dt.Compute("MAX(DateStr)", "").ToString());
                        string maxdate = date.ToString("dd/MMM/yyyy");
                        dt.Columns.Remove("DateStr");
                        DateTime dtpFromDate = new DateTime(); DateTime dtpToDate = new DateTime();
                        if (mindate != "")
                        {
                            dtpFromDate = DateTime.Parse(mindate);
                        }
                        if (maxdate != "")
                        {
                            dtpToDate = DateTime.Parse(maxdate);
                        }

                        foreach (DateTime day in EachDay(dtpFromDate, dtpToDate))
                        {
                            DirectoryInfo PickupDir = new DirectoryInfo(VERIFIEDFOLDERPATH);
                            // DIST_ID goes through int.Parse, so "007" becomes "7" in file names
                            // and a non-numeric ID throws.
                            FileInfo[] Files = PickupDir.GetFiles(selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*.txt");
                            // Any earlier output for the same day is found by this pattern and the
                            // first match is deleted, so re-running replaces that day's file.
                            if (Files.Length == 0)
                            {
                                fileStream = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            }
                            else
                            {
                                File.Delete(VERIFIEDFOLDERPATH + "/" + Files[0].Name);
                                fileStream = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt");
                            }

                            streamWriter = new StreamWriter(fileStream);

                            // Rows are matched by comparing voucherdate as text with dd/MM/yyyy,
                            // so the stored values must use exactly that form; matches are ordered
                            // by voucher number.
                            DataRow[] filteredRows = dt.Select(" voucherdate = '" + day.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC");

                            foreach (DataRow dr in filteredRows)
                            {
                                for (int k = 0; k < dtCommon.Rows.Count; k++)
                                {
                                    // Each value is padded to its WIDTH from dtCommon to build a
                                    // fixed-width line; PadRight does not shorten longer values.
                                    DataLineCreated = DataLineCreated + dr[k].ToString().PadRight(int.Parse(dtCommon.Rows[k]["WIDTH"].ToString()));
                                }
                                streamWriter.WriteLine(DataLineCreated);
                                // The hash covers the concatenated lines without line breaks, and
                                // a day with no rows still gets an empty file named with the hash
                                // of an empty string.
                                _md5Str = _md5Str + DataLineCreated;
                                DataLineCreated = "";
                            }

                            streamWriter.Close();
                            fileStream.Close();
                            _md5Str = getMd5Hash(_md5Str);
                            finalName = VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + ".txt";
                            // The file is first written under a name without a hash, then renamed
                            // once the hash of its content is known.
                            File.Move(finalName, VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + _md5Str + ".txt");
                            _md5Str = "";
                        }
                    }
                }
                else
                {
                    // For other selections only a blank CODE decides which leading and trailing
                    // rows to drop, with the same limit of three each.
                    if (dt.Rows.Count > 2)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dt.Rows.Count > 0)
                                if (dt.Rows[0]["CODE"].ToString() == "")
                                    dt.Rows.Remove(dt.Rows[0]);
                        }

                    }

                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i <= 2; i++)
                        {
                            if (dt.Rows.Count > 0)
                                if (dt.Rows[dt.Rows.Count - 1]["CODE"].ToString() == "")
                                    dt.Rows.Remove(dt.Rows[dt.Rows.Count - 1]);
                        }

                    }

                    filename = filename.Substring(0, filename.IndexOf('.'));
                    if (!Directory.Exists(VERIFIEDFOLDERPATH))
                    {
                        Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                    }

                    // The parsed table only decides whether a copy is made; the copy is the raw
                    // text of the base name with .txt, hashed as read.
                    if (dt.Rows.Count > 0)
                    {
                        StreamReader sr = File.OpenText(FOLDERPATH + "/" + filename + ".txt");
                        DataLineCreated = sr.ReadToEnd();
                        sr.Close();
                        _md5Str = getMd5Hash(DataLineCreated);
                        finalName = FOLDERPATH + "/" + filename + ".txt";
                        // Overwriting is allowed, so the same content copied twice on one day
                        // keeps one file, while changed content adds a file with a different hash.
                        File.Copy(finalName, VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + DateTime.Today.Date.ToString("yyyyMMdd") + "_" + _md5Str + ".txt", true);
                        _md5Str = "";
                    }
                }
            }
        }

    }
}
