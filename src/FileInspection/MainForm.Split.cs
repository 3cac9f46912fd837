using System;
using System.IO;
using System.Windows.Forms;

using CLImport;
using System.Drawing;

using System.Data;
using System.Data.SqlClient;

using System.Collections.Generic;
using System.Linq;

using System.Security.Cryptography;
using System.Text;
using Ionic.Zip;

namespace FileInspection
{
    public partial class MainForm : Form
    {
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Splits one CSV input into verified files under VERIFIEDFOLDERPATH, with an MD5 of the
        /// written lines in each file name. For IN, DN, OT, RT and CP it writes one file per
        /// voucher day. Every other selection gets a single file stamped with today's date. Any
        /// failure is logged and the rest of the split for this file is abandoned.
        /// </summary>
        private void splitFileDaywiseNewNaming(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection)
#pragma warning restore IDE1006 // Naming Styles
        {
            try
            {
                // Only CSV input is handled; for any other FILETYPE this method does nothing but
                // run the finally block.
                if (FILETYPE.ToUpper() == "CSV")
                {


                    System.IO.FileStream fs;
                    string strWriteLine = "";
                    string hash = "";
                    string hashDIR = "";

                    txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", " called ");

                    // At most one of these ini calls runs for a given selection, with IN and OT
                    // sharing one. A selection not listed here gets no ini step but is still read
                    // below.
                    if (selection == "AD")
                        txtToDt.iniFileCreationADCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "PR")
                        txtToDt.iniFileCreationPRCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "IN" || selection == "OT")
                        txtToDt.iniFileCreationINCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "DN")
                        txtToDt.iniFileCreationDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "OS")
                        txtToDt.iniFileCreationOSCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "CL")
                        txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "RT")
                        txtToDt.iniFileCreationRTCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    if (selection == "CP")
                        txtToDt.iniFileCreationCOMDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);

                    DataTable dtCSV = new System.Data.DataTable();

                    string encodingType = "";
                    string fileText = "";

                    // The reader starts as code page 1252, but it still detects byte order marks,
                    // so CurrentEncoding reports the BOM's encoding when one is present. The whole
                    // file is read only so that this detection has happened before the name is
                    // taken.
                    using (r = new StreamReader(FOLDERPATH + "/" + filename, Encoding.GetEncoding(1252)))
                    {
                        fileText = r.ReadToEnd();
                        _Detected = r.CurrentEncoding;
                        encodingType = _Detected.WebName;
                    }

                    r.Close();
                    r.Dispose();

                    // The text itself is not needed; only the encoding name decides which reader
                    // builds dtCSV.
                    fileText = "";

                    if (encodingType == "Windows-1252")
                    {
                        // This is ANSI
                        dtCSV = txtToDt.ReadCSVToTable(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }
                    else
                    {
                        dtCSV = txtToDt.ReadCSVToTableUNICODE(FOLDERPATH, filename, selection, DISTDATEFORMAT);
                    }

                    // These selections carry a voucher date per row and are split into one file
                    // per day.
                    if ((selection == "IN") || (selection == "DN") || (selection == "OT") || (selection == "RT") || (selection == "CP"))
                    {
                        // Cuts the name at the first dot, e.g. "ABC_E01_SALE.txt" becomes
                        // "ABC_E01_SALE". A name without a dot makes Substring throw, which lands
                        // in the catch.
                        filename = filename.Substring(0, filename.IndexOf('.'));
                        if (!Directory.Exists(VERIFIEDFOLDERPATH))
                        {
                            Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                        }
                        if (dtCSV.Rows.Count > 0)
                        {
                            string datemin;
                            string datemax;

                            // A typed DateTime column makes MIN and MAX below compare real dates
                            // rather than text. It has to be filled before voucherdate is
                            // reformatted further down.
                            dtCSV.Columns.Add("DateStr", typeof(DateTime));
                            foreach (DataRow dr in dtCSV.Rows)
                            {

                                DateTime p;
                                // ParseExact throws for any row whose voucherdate does not match
                                // DISTDATEFORMAT, and that aborts the whole split through the
                                // catch.
                                p = DateTime.ParseExact(dr["voucherdate"].ToString(), DISTDATEFORMAT, System.Globalization.CultureInfo.InvariantCulture);
                                dr["DateStr"] = p;

                                // Single quotes in the vendor code are replaced by two backticks,
                                // so no quote reaches the written line.
                                if (dr["vendorcode"].ToString().Contains("'"))
                                {
                                    dr["vendorcode"] = dr["vendorcode"].ToString().Replace("'", "``");
                                }

                                DateTime VoucherDateCheck;
                                // Rewrites voucherdate in strCommonDateFormat because the per-day
                                // Select below compares against that text. A row whose date fails
                                // this parse keeps its old text and can match no day unless the
                                // two formats are the same.
                                if (DateTime.TryParseExact(dr["Voucherdate"].ToString(), strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out VoucherDateCheck))
                                {
                                    dr["Voucherdate"] = VoucherDateCheck.ToString(strCommonDateFormat);
                                }

                                if (DateTime.TryParseExact(dr["ExpiryDate"].ToString(), strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out VoucherDateCheck))
                                {
                                    dr["ExpiryDate"] = VoucherDateCheck.ToString(strCommonDateFormat);
                                }
                            }

                            // Both bounds go through text in strCommonDateFormat and are parsed
                            // back below, so they carry no time part.
                            datemin = Convert.ToDateTime(dtCSV.Compute("MIN(DateStr)", "").ToString()).ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            datemax = Convert.ToDateTime(dtCSV.Compute("MAX(DateStr)", "").ToString()).ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);


                            // The helper column must go before writing, because output columns are
                            // taken by position 0..dtCommon.Rows.Count-1 and an extra column would
                            // shift nothing but must not be counted as data.
                            dtCSV.Columns.Remove("DateStr");

                            DateTime fromdate = new DateTime();
                            DateTime todate = new DateTime();

                            if (datemin != "")
                            {
                                fromdate = DateTime.ParseExact(datemin, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (datemax != "")
                            {
                                todate = DateTime.ParseExact(datemax, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                // With POSTDATECHECK set to YES, future voucher days keep their
                                // own files. Otherwise todate is clamped to today, and rows dated
                                // after today are written to no file.
                                if (POSTDATECHECK.ToUpper().Equals("YES"))
                                {
                                    todate = DateTime.ParseExact(datemax, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    if (todate >= DateTime.Today.Date)
                                        todate = DateTime.ParseExact(DateTime.Today.Date.ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture), strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                }


                            }

                            // An empty declared range leaves DateTime.MinValue, which turns off
                            // the widening below.
                            if (!string.IsNullOrEmpty(txtToDt.strFileFromDate))
                                FileStartDate = DateTime.ParseExact(txtToDt.strFileFromDate, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            else
                                FileStartDate = new DateTime();

                            if (!string.IsNullOrEmpty(txtToDt.strFileToDate))
                                FileToDate = DateTime.ParseExact(txtToDt.strFileToDate, strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            else
                                FileToDate = new DateTime();


                            // The keys carry no zero padding, e.g. month 4 gives "4-" followed by
                            // the year. The declared start and the data's earliest day are
                            // compared by this text.
                            string strFileRangeMonthYear = FileStartDate.Month.ToString() + "-" + FileStartDate.Year.ToString();
                            string strFileDataMOnthYear = fromdate.Month.ToString() + "-" + fromdate.Year.ToString();
                            if (FileStartDate > DateTime.MinValue && FileToDate > DateTime.MinValue)
                            {
                                // The data range is widened to the declared file range only when
                                // both start in the same month. Days inside the declared range
                                // that have no rows then still get an empty file.
                                if (strFileRangeMonthYear == strFileDataMOnthYear)
                                {
                                    if (FileStartDate < fromdate)
                                        fromdate = FileStartDate;

                                    if (FileToDate > todate)
                                        todate = FileToDate;
                                }
                                else
                                {
                                    // On a month mismatch the split still runs over the data's own
                                    // range; the mismatch is only logged and added to the mail
                                    // body.
                                    txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", "FileRangeMonthYear = '" + strFileRangeMonthYear + "' and FileDataMonthYear= '" + strFileDataMOnthYear + "' of MinDate mismatched");
                                    MailErrorBody = MailErrorBody + distName + " : " + DIST_ERPCODE + " FileRangeMonthYear = '" + strFileRangeMonthYear + "' and FileDataMonthYear= '" + strFileDataMOnthYear + "' of MinDate mismatched <br/> ";
                                }
                            }



                            foreach (DateTime day in EachDay(fromdate, todate))
                            {
                               System.IO.DirectoryInfo DirInfo = new System.IO.DirectoryInfo(VERIFIEDFOLDERPATH);
                               // int.Parse drops leading zeros from DIST_ID, e.g. "0007" gives the
                               // pattern "IN_7_<yyyyMMdd>_*.<ext>".
                               string filePattern = selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION;
                               System.IO.FileInfo[] Files = DirInfo.GetFiles(filePattern);

                                // Only the first hashed file found for the day is deleted. The new
                                // file is created without a hash and renamed once its content is
                                // known.
                                if (Files.Length == 0)
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                else
                                {
                                    System.IO.File.Delete(VERIFIEDFOLDERPATH + "/" + Files[0].Name);

                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                }
                                streamWriter = new System.IO.StreamWriter(fs);
                                // Rows for the day are chosen by text equality on the reformatted
                                // voucherdate. The sort keeps the line order, and therefore the
                                // hash, stable between runs.
                                DataRow[] dataRows = dtCSV.Select(" voucherdate = '" + day.Date.ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC,vendorcode ASC,productcode ASC,salequantity ASC");
                                foreach (DataRow dRows in dataRows)
                                {
                                    for (int n = 0; n < dtCommon.Rows.Count; n++)
                                    {
                                        // Each value is wrapped in COLUMNSEPARATOR and followed by
                                        // FIELDSEPARATOR. For example, with a double quote and a
                                        // comma, values a and b give "a","b", before trimming.
                                        strWriteLine = strWriteLine + COLUMNSEPARATOR + dRows[n].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                    }
                                    // Drops exactly one trailing character, which matches a
                                    // single-character FIELDSEPARATOR. If dtCommon has no rows the
                                    // line is empty and Substring throws.
                                    strWriteLine = strWriteLine.Substring(0, strWriteLine.Length - 1);

                                    streamWriter.WriteLine(strWriteLine);
                                    // The hash covers the lines joined without line breaks, so it
                                    // is not the MD5 of the file's bytes.
                                    hashDIR = hashDIR + strWriteLine;
                                    strWriteLine = "";
                                }
                                streamWriter.Close();
                                fs.Close();
                                hash = getMd5Hash(hashDIR);

                                string FileSource =VERIFIEDFOLDERPATH + "/"+ selection + "_" + int.Parse(DIST_ID).ToString() +"_"+ day.Date.ToString("yyyyMMdd") + "."+ FILEEXTENSION;
                                string FileSourceDest =VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + hash + "." + FILEEXTENSION;

                                // File.Move throws when the hashed name already exists; that is
                                // caught, and the days not yet written are left without files.
                                File.Move(FileSource, FileSourceDest);
                                // Reset so that each day's hash covers only that day's lines.
                                hashDIR = "";
                            }
                        }
                        else
                        {
                            // An empty table from the primary file is not reported. For other
                            // distributors, an empty table is reported only when both blank-file
                            // dates are known.
                            if (DIST_ERPCODE != strCMP_PRIMARYFILE)
                            {
                                string StartDate = txtToDt.GetBlankFileFromDate();
                                string EndDate = txtToDt.GetBlankFileToDate();

                                if (StartDate != "" && EndDate != "")
                                {
                                    txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", "Blank File with DATERANGE '" + StartDate + "' To '" + EndDate + "'");
                                    MailErrorBody = MailErrorBody + distName + " : " + DIST_ERPCODE + " Blank File with DATERANGE '" + StartDate + "' To '" + EndDate + "' <br/> ";
                                    // The extension was cut off above, so ".txt" is added back;
                                    // only a .txt source is moved.
                                    if (File.Exists(FOLDERPATH + "/" + filename + ".txt"))
                                    {
                                        File.Copy(FOLDERPATH + "/" + filename + ".txt", MovedBlankFiles + "/" + filename + ".txt", true);
                                        File.Delete(FOLDERPATH + "/" + filename + ".txt");

                                        // Taken out of the pending list so the final sweep does
                                        // not move it again to MovedOtherFiles.
                                        list.Remove(FOLDERPATH + "/" + filename + ".txt");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        filename = filename.Substring(0, filename.IndexOf('.'));
                        if (!Directory.Exists(VERIFIEDFOLDERPATH))
                        {
                            Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                        }
                        if (dtCSV.Rows.Count > 0)
                        {
                            System.IO.DirectoryInfo DirInfo = new System.IO.DirectoryInfo(VERIFIEDFOLDERPATH);
                            // This pattern matches any date, so a single-file selection replaces
                            // its previous file from any earlier day, though only the first one
                            // found.
                            string filePattern = selection + "_" + int.Parse(DIST_ID).ToString() + "_*." + FILEEXTENSION;
                            System.IO.FileInfo[] Files = DirInfo.GetFiles(filePattern);
                            if (Files.Length == 0)
                                fs = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + DateTime.Today.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            else
                            {
                                System.IO.File.Delete(VERIFIEDFOLDERPATH + "/" + Files[0].Name);

                                fs = File.Create(VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_" + DateTime.Today.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                            }
                            streamWriter = new System.IO.StreamWriter(fs);
                            foreach (DataRow dr in dtCSV.Rows)
                            {
                                for (int n = 0; n < dtCommon.Rows.Count; n++)
                                {
                                    strWriteLine = strWriteLine + COLUMNSEPARATOR + dr[n].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                }
                                strWriteLine = strWriteLine.Substring(0, strWriteLine.Length - 1);

                                streamWriter.WriteLine(strWriteLine);
                                hashDIR = hashDIR + strWriteLine;
                                strWriteLine = "";
                            }
                            streamWriter.Close();
                            fs.Close();


                            hash = getMd5Hash(hashDIR);

                            string FileSource = VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_"+ DateTime.Today.Date.ToString("yyyyMMdd")+ "."+ FILEEXTENSION;
                            string FileSourceDest = VERIFIEDFOLDERPATH + "/" + selection + "_" + int.Parse(DIST_ID).ToString() + "_"+ DateTime.Today.Date.ToString("yyyyMMdd") + "_" + hash + "." + FILEEXTENSION;

                            File.Move(FileSource, FileSourceDest);
                            hashDIR = "";

                        }

                    }


                }
              
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("splitFileDaywiseNewNaming ", ex.Message);
                // streamWriter is a field, so its handle is released here even when the failure
                // happened mid-write.
                if (streamWriter != null)
                    streamWriter.Close();
            }
            finally
            {
                OnApplicationExit(null,null);
            }


        }
       
        /// <summary>
        /// Returns 32 lowercase hex digits. The input is encoded with Encoding.Default, the system
        /// ANSI code page on .NET Framework, so non-ASCII text can hash differently on machines
        /// with other code pages.
        /// </summary>
        private static string getMd5Hash(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" pads each byte to two lowercase digits, e.g. 10 becomes "0a".
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Writes one fixed-width file per month of the financial year that starts at FINYEARMONTH.
        /// Each file is named after the month's last day and then renamed with the MD5 of its
        /// lines. No exception is caught here.
        /// </summary>
        private void splitFileMonthwise(string FOLDERPATH, string filename, string DIST_ID, DataTable dtCommon, string selection)
        {

            System.IO.FileStream fs;
            string strWriteLine = "";
            string hash = "";
            string hashDIR = "";

            txtToDt.WriteToLogFile("splitFileDaywise ", " called ");


            DataTable dtAll = new DataTable();
            dtAll = txtToDt.returnTable(FOLDERPATH, filename,DIST_ID, selection,DISTDATEFORMAT);
            DateTime FinYear;
            FinYear = new DateTime();
            // DateTime.Parse follows the current culture, so FINYEARMONTH must be in a form that
            // culture reads.
            FinYear = DateTime.Parse(FINYEARMONTH);
            DateTime nextyear;
            nextyear = new DateTime();
            // One year minus a day. For a start on the 1st of month 4, this is the last day of
            // month 3 of the following year.
            nextyear = FinYear.AddMonths(12).AddDays(-1);

            filename = filename.Substring(0, filename.IndexOf('.'));
            if (!Directory.Exists(VERIFIEDFOLDERPATH))
            {
                Directory.CreateDirectory(VERIFIEDFOLDERPATH);
            }
            // Starting on the 1st of a month, this loop gives exactly 12 months. The last one
            // starts before nextyear and ends on it.
            for (DateTime date = FinYear; date < nextyear; date = date.AddMonths(1))
            {
                // The month's last day, e.g. a month starting on the 1st of month 2 in a non-leap
                // year ends on day 28.
                DateTime lastday = date.AddMonths(1).AddDays(-1);

                // Only the unhashed name is checked. A hashed file left by an earlier run with the
                // same content makes the Move below throw.
                if (!File.Exists(VERIFIEDFOLDERPATH+"/"+ filename + "_" + lastday.Date.ToString("ddMMyyyy") + ".txt"))
                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + ".txt");
                else
                {
                    System.IO.File.Delete(VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + ".txt");
                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + ".txt");
                }
                streamWriter = new System.IO.StreamWriter(fs);
                // Both bounds are written as dd/MM/yyyy text, so the filter relies on how
                // voucherdate compares in dtAll.
                string whereclause = " voucherdate >= '" + date.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "' and  voucherdate <= '" + lastday.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'";
                System.Data.DataTable dtAllFiltered = new DataView(dtAll, whereclause, "voucherdate", DataViewRowState.CurrentRows).ToTable();
                DataRow[] dataRows = dtAllFiltered.Select();

                foreach (DataRow dr in dataRows)
                {
                    for (int n = 0; n < dtCommon.Rows.Count; n++)
                    {
                        // Each value is padded to the WIDTH in the matching dtCommon row. A longer
                        // value is not cut, and a non-numeric WIDTH makes int.Parse throw.
                        strWriteLine = strWriteLine + dr[n].ToString().PadRight(int.Parse(dtCommon.Rows[n]["WIDTH"].ToString()));
                    }
                    streamWriter.WriteLine(strWriteLine);
                    hashDIR = hashDIR + strWriteLine;
                    strWriteLine = "";
                }
                streamWriter.Close();
                fs.Close();

                StreamReader sr1;
                hash = getMd5Hash(hashDIR);
              


                File.Move(VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + ".txt", VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + "_" + hash + ".txt");

                hashDIR = "";

                strWriteLine = "";
                sr1 = File.OpenText(VERIFIEDFOLDERPATH + "/" + filename + "_" + lastday.Date.ToString("ddMMyyyy") + "_" + hash + ".txt");

                while ((strWriteLine = sr1.ReadLine()) != null)
                {
                    hashDIR = hashDIR + strWriteLine;
                }
                sr1.Close();
                hash = getMd5Hash(hashDIR);
                hashDIR = "";
            }
        }

        /// <summary>
        /// Zips every file in sourcePath named COMPANYALIAS_strPrefix_* into zipPath/strPrefix.zip.
        /// No zip is written when nothing matches. Errors are only logged, so the caller continues
        /// either way.
        /// </summary>
        public void Zip(string sourcePath, string zipPath, string strPrefix)
        {
            try
            {
                System.IO.DirectoryInfo DirInfo = new System.IO.DirectoryInfo(sourcePath);
                string filePattern = COMPANYALIAS + "_" + strPrefix + "_*.*";

                System.IO.FileInfo[] Files = DirInfo.GetFiles(filePattern);
                if (Files.Length != 0)
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        foreach (FileInfo fi in Files)
                        {
                            // An empty directory name places each file at the root of the archive.
                            zip.AddFile(fi.FullName, "");
                        }

                        zip.Save(zipPath + "/" + strPrefix + ".zip");
                    }
                }
                txtToDt.WriteToLogFile("Zip() ", "End");
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("Zipping ", ex.Message);
            }
        }
        private void OnApplicationExit(object sender, EventArgs e)
        {
           
        }
    }
}
