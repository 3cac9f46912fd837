/*
 * Checks a distributor's import files before they are loaded, logging each problem through
 * txtToDt.WriteToLogFile and appending lines ending in "<br/>" to MailErrorBody. validateADPRFile
 * sends CSV files to validateADPRFileCSV, which checks an AD or PR file against a column layout
 * and, when it passes, stores the table in dtRETAILER or dtPRODUCT. validateAndCreateCSV then
 * looks up every dtSALES row in those two tables, so the master files must pass validation first.
 * It writes the unmatched rows to CSV files under UNKNOWNCODES and compares the counts with
 * configured limits. validateForUniqueInvoice and validateForUniqueBILL report repeated entries,
 * and validateINOTDNFile validates the sales file and sets the cut-off flags returnPeriodFlag,
 * isFileForDiff and isFileForOld.
 */
#region NameSpaces
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
#endregion
using System.Reflection;
using System.Windows.Forms;

namespace FileInspection
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
        #region File validation
       
        /// <summary>
        /// Returns false when unknown codes exceed intADUNKLimit or intPRUNKLimit, or when the
        /// duplicate voucher check finds a conflict; otherwise it returns true. It also returns
        /// true when dtSALES is null. Any missing-code files it writes are named
        /// DIST_ERPCODE_distName_selection plus a fixed suffix.
        /// </summary>
        public bool validateAndCreateCSV(string selection)
        {
            System.IO.FileStream fs, f;
            System.IO.StreamWriter s;

            string strERR = "";
            int iCount, errorCountRet, errorCountProd;
            iCount = 0;
            errorCountRet = 0;
            errorCountProd = 0;
            int retInvoiceCount = 0;
            int duplicateCount = 0;

            // An empty ImportPath falls back to the folder of the running assembly, and the value
            // is stored back into the field for later calls.
            if (ImportPath == "")
                ImportPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!System.IO.Directory.Exists(ImportPath + "/UNKNOWNCODES"))
            {
                System.IO.Directory.CreateDirectory(ImportPath + "/UNKNOWNCODES");
            }

            // Earlier result files for the same distributor and selection are deleted first, so a
            // run that finds no unknown codes leaves no stale file behind.
            if (System.IO.File.Exists(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingItemCode.csv"))
            {
                System.IO.File.Delete(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingItemCode.csv");
            }
            if (System.IO.File.Exists(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingRetailerCode.csv"))
            {
                System.IO.File.Delete(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingRetailerCode.csv");
            }

            // Each table stores the echoed sales row under "Missing" and the unmatched code, with
            // one entry per sales row and not per code; the distinct counts are taken later.
            DataTable dtRETERR = new DataTable();
            dtRETERR.Columns.Add("Missing");
            dtRETERR.Columns.Add("vendorcode");
            DataTable dtPRODERR = new DataTable();
            dtPRODERR.Columns.Add("Missing");
            dtPRODERR.Columns.Add("productcode");
            if (dtSALES != null)
            {
                // The cross-check runs only when all three flags are set; otherwise every count
                // stays zero and the limit test below passes unless a limit is negative.
                if (flagAD && flagPR && flagIN)
                {
                    for (int i = 0; i < dtSALES.Rows.Count; i++)
                    {
                        // Column 3 of the sales row is matched against dtPRODUCT's code column.
                        // Single quotes are doubled so that a code such as O'B stays a valid
                        // Select expression.
                        string strFilter = "code" + " = '" + dtSALES.Rows[i][3].ToString().Replace("'", "''") + "'";
                        DataRow[] result = dtPRODUCT.Select(strFilter);
                        if (result.Length == 0)
                        {
                            iCount++;
                            String strErrorRow = "";

                            // The last two sales columns are left out, and each value gets a
                            // trailing comma without quoting. The header built below follows the
                            // same rule, so the rows line up with it.
                            for (int j = 0; j < dtSALES.Columns.Count - 2; j++)
                            {
                                strErrorRow = strErrorRow + dtSALES.Rows[i][j].ToString() + ",";
                            }
                            dtPRODERR.Rows.Add(strErrorRow, dtSALES.Rows[i][3].ToString());
                        }
                        // PURCHASE files skip the customer lookup, so for them retInvoiceCount and
                        // errorCountRet stay zero.
                        if (selection != "PURCHASE")
                        {
                            string strFilterAD = "code" + " = '" + dtSALES.Rows[i][2].ToString().Replace("'", "''") + "'";
                            DataRow[] resultAD = dtRETAILER.Select(strFilterAD);
                            if (resultAD.Length == 0)
                            {
                                retInvoiceCount++;
                                String strErrorRow = "";

                                for (int j = 0; j < dtSALES.Columns.Count - 2; j++)
                                {
                                    strErrorRow = strErrorRow + dtSALES.Rows[i][j].ToString() + ",";
                                }
                                dtRETERR.Rows.Add(strErrorRow, dtSALES.Rows[i][2].ToString());
                            }
                        }
                    }
                    // The counts differ in unit. For example, 5 sales rows that use 2 unknown
                    // product codes give iCount 5 but errorCountProd 2. The limits are compared
                    // against the distinct-code counts.
                    DataTable dtRETERRDistinct = dtRETERR.DefaultView.ToTable(true, new string[] { "vendorcode" });
                    DataTable dtPRODERRDistinct = dtPRODERR.DefaultView.ToTable(true, new string[] { "productcode" });
                    errorCountProd = dtPRODERRDistinct.Rows.Count;
                    errorCountRet = dtRETERRDistinct.Rows.Count;
                    String headerErrorRow = "";
                    for (int x = 0; x < dtSALES.Columns.Count - 2; x++)
                    {
                        headerErrorRow = headerErrorRow + dtSALES.Columns[x].ToString() + ",";
                    }

                    if (iCount > 0)
                    {
                        //Create File for Missing Items						
                        f = System.IO.File.Create(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingItemCode.csv");
                        // This writes through the form's streamWriter field rather than a local,
                        // and closes the writer before its FileStream.
                        streamWriter = new System.IO.StreamWriter(f);
                        streamWriter.WriteLine(headerErrorRow);
                        for (int x = 0; x < dtPRODERR.Rows.Count; x++)
                        {
                            streamWriter.WriteLine(dtPRODERR.Rows[x]["Missing"].ToString());
                        }
                        streamWriter.Close();
                        f.Close();
                    }
                    if (retInvoiceCount > 0)
                    {
                        //Create File for Missing Retailer
                        fs = System.IO.File.Create(ImportPath + "/UNKNOWNCODES" + "/" + this.DIST_ERPCODE + "_" + distName + "_" + selection + "_MissingRetailerCode.csv");
                        s = new System.IO.StreamWriter(fs);
                        s.WriteLine(headerErrorRow);
                        for (int x = 0; x < dtRETERR.Rows.Count; x++)
                        {
                            s.WriteLine(dtRETERR.Rows[x]["Missing"].ToString());
                        }
                        s.Close();
                        fs.Close();
                    }
                }
                // This test is still inside the null check on dtSALES, so it runs even when the
                // cross-check above was skipped.
                if (errorCountRet > intADUNKLimit || errorCountProd > intPRUNKLimit)
                {
                    if (errorCountProd > 0)
                    {
                        txtToDt.WriteToLogFile(selection + " file validation ", iCount + " Invoices with missing " + errorCountProd + " ItemCode in Product file");
                        MailErrorBody = MailErrorBody + distName + ": " + iCount + " Invoices with missing " + errorCountProd + " ItemCode in Product file <br/>";
                    }
                    if (errorCountRet > 0)
                    {
                        txtToDt.WriteToLogFile(selection + " file validation ", retInvoiceCount + " Invoices with missing " + errorCountRet + " CustomerCode in Retailer file");
                        MailErrorBody = MailErrorBody + distName + ": " + retInvoiceCount + " Invoices with missing " + errorCountRet + " CustomerCode in Retailer file <br/>";
                    }                        
                    return false;
                }
                else
                {
                    // Only the exact string "YES" turns on the duplicate voucher check.
                    if (DUPLICATEVOUCHERCHECK.Equals("YES"))
                    {
                        // Distinct rows on voucher number, date and vendor code, so repeated lines
                        // of one invoice collapse to a single entry before the comparison.
                        DataTable dtTempBill = dtSALES.DefaultView.ToTable(true, new string[] { "vouchernumber", "voucherdate", "vendorcode" });
                        for (int a = 0; a <= dtTempBill.Rows.Count - 1; a++)
                        {
                            // Substring(3) drops the first three characters of the date, so a
                            // value in dd/MM/yyyy form becomes MM/yyyy and dates compare by month
                            // and year. The rows are not made distinct again, so two days in the
                            // same month now look alike.
                            dtTempBill.Rows[a]["voucherdate"] = dtTempBill.Rows[a]["voucherdate"].ToString().Substring(3);
                        }
                        for (int i = 0; i < dtTempBill.Rows.Count; i++)
                        {
                            string strFilter;
                            strFilter = "vouchernumber" + " = '" + dtTempBill.Rows[i][0].ToString().Replace("'", "''") + "' and " + "voucherdate" + " = '" + dtTempBill.Rows[i][1].ToString().Replace("'", "''") + "'";
                            DataRow[] result = dtTempBill.Select(strFilter);
                            // More than one match for the same number and month-year means the
                            // invoice appears with another vendor code or on another day of that
                            // month. Every row in the conflict is counted and listed, so one pair
                            // of clashing rows gives duplicateCount 2.
                            if (result.Length > 1)
                            {
                                duplicateCount++;
                                strERR = strERR + "vouchernumber" + " = '" + dtTempBill.Rows[i][0] + "' and " + "MonthYear" + " = '" + dtTempBill.Rows[i][1] + "' and " + "vendorcode" + " = '" + dtTempBill.Rows[i][2] + "'" + System.Environment.NewLine;
                            }
                        }
                    }
                    // With no duplicates, unknown codes within the limits are only reported, and
                    // the method returns true.
                    if (duplicateCount == 0)
                    {
                        if (errorCountProd > 0)
                        {
                            txtToDt.WriteToLogFile(selection + " file validation ", errorCountProd + " ItemCode will internally get created while importing");
                            MailErrorBody = MailErrorBody + distName + ": " + errorCountProd + " ItemCode will internally get created  while importing <br/>";
                        }
                        if (errorCountRet > 0)
                        {
                            txtToDt.WriteToLogFile(selection + " file validation ", errorCountRet + " CustomerCode will internally get created while importing");
                            MailErrorBody = MailErrorBody + distName + ": " + errorCountRet + " CustomerCode will internally get created while importing <br/>";
                        }
                        return true;
                    }
                    else
                    {
                        // When duplicates exist, the unknown-code counts are reported with
                        // different wording, followed by the list built in strERR.
                        if (errorCountProd > 0)
                        {
                            txtToDt.WriteToLogFile(selection + " file validation ", errorCountProd + " ItemCode from Sales File are missing in Product file");
                            MailErrorBody = MailErrorBody + distName + ": " + errorCountProd + " ItemCode from Sales File are missing in Product file <br/>";
                        }
                        if (errorCountRet > 0)
                        {
                            txtToDt.WriteToLogFile(selection + " file validation ", errorCountRet + " CustomerCode from Sales File are missing in Retailer file");
                            MailErrorBody = MailErrorBody + distName + ": " + errorCountRet + " CustomerCode from Sales File are missing in Retailer file <br/>";
                        }
                        txtToDt.WriteToLogFile(selection + " file validation ", " Same Invoice Number with different Party or different dates in a month, " + System.Environment.NewLine + strERR);
                        MailErrorBody = MailErrorBody + distName + " SALE file validation: Same Invoice Number with different Party or different dates in a month, " + System.Environment.NewLine + strERR;
                        return false;
                    }
                }
            }
            // Reached only when dtSALES is null.
            return true;
        }
        /// <summary>
        /// Returns false when two dtSALES rows agree in their first ten columns, and true when
        /// there are none or dtSALES is null. The rows must have at least ten columns.
        /// </summary>
        public Boolean validateForUniqueInvoice(string filename, string selection)
        {
            System.Collections.Hashtable Hashtable = new System.Collections.Hashtable();
            DataTable dtInvoiceCount = new DataTable();
            dtInvoiceCount.Columns.Add("Invoice");
            dtInvoiceCount.Columns.Add("Count", typeof(int));
            if (dtSALES != null)
            {
                for (int i = 0; i < this.dtSALES.Rows.Count; i++)
                {
                    // Each value is wrapped in double quotes and joined with commas to form the
                    // comparison key, so the match is case-sensitive and exact.
                    string strItemEntry = "\"" + dtSALES.Rows[i][0] + "\",\"" + dtSALES.Rows[i][1] + "\",\"" + dtSALES.Rows[i][2] + "\",\"" + dtSALES.Rows[i][3] + "\",\"" + dtSALES.Rows[i][4] + "\",\"" + dtSALES.Rows[i][5] + "\",\"" + dtSALES.Rows[i][6] + "\",\"" + dtSALES.Rows[i][7] + "\",\"" + dtSALES.Rows[i][8] + "\",\"" + dtSALES.Rows[i][9] + "\"";

                    // The Hashtable holds keys already seen. The first repeat adds a count row
                    // starting at 2 and later repeats increment it, so Count is the total number
                    // of occurrences. For example, three equal rows give Count 3.
                    if (Hashtable.Contains(strItemEntry))
                    {

                        string strFilter = "Invoice" + " = '" + strItemEntry.Replace("'", "''") + "'";
                        DataRow[] result = dtInvoiceCount.Select(strFilter);
                        if (result.Length == 0)
                            dtInvoiceCount.Rows.Add(strItemEntry, 2);
                        else
                            result[0]["Count"] = Convert.ToInt32(result[0]["Count"]) + 1;
                    }
                    else
                    {
                        Hashtable.Add(strItemEntry, string.Empty);
                    }
                }
                // No count rows means no key was seen twice.
                if (dtInvoiceCount.Rows.Count == 0)
                    return true;
                else
                {
                    txtToDt.WriteToLogFile(selection + " file validation ", "Duplicate Item Entry in Invoice in file " + filename);
                    MailErrorBody = MailErrorBody + distName + ": Duplicate Item Entry in Invoice :-  <br/> ";
                    for (int i = 0; i < dtInvoiceCount.Rows.Count; i++)
                    {
                        txtToDt.WriteToLogFile(" ", dtInvoiceCount.Rows[i]["Invoice"].ToString() + " - Count " + dtInvoiceCount.Rows[i]["Count"].ToString() ?? "");
                        MailErrorBody = MailErrorBody + dtInvoiceCount.Rows[i]["Invoice"].ToString() + " <br/> ";
                    }
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Works like validateForUniqueInvoice on dtBILL, but the key is only the first two
        /// columns. The filename is used only in the log text.
        /// </summary>
        public Boolean validateForUniqueBILL(string filename)
        {
            // The full scan runs only when making the rows distinct on vouchernumber and
            // voucherdate removes some of them. Otherwise the count table stays empty and the
            // method returns true.
            DataTable dtInvoice = dtBILL.DefaultView.ToTable(true, new string[] { "vouchernumber", "voucherdate" });
            System.Collections.Hashtable Hashtable = new System.Collections.Hashtable();
            DataTable dtInvoiceCount = new DataTable();
            dtInvoiceCount.Columns.Add("Invoice");
            dtInvoiceCount.Columns.Add("Count", typeof(int));
            if (dtInvoice.Rows.Count != dtBILL.Rows.Count)
            {
                for (int i = 0; i < this.dtBILL.Rows.Count; i++)
                {
                    // The key takes the first two columns by position, while the check above uses
                    // the named columns.
                    string strItemEntry = "\"" + dtBILL.Rows[i][0] + "\",\"" + dtBILL.Rows[i][1] + "\"";
                    if (Hashtable.Contains(strItemEntry))
                    {

                        string strFilter = "Invoice" + " = '" + strItemEntry.Replace("'", "''") + "'";
                        DataRow[] result = dtInvoiceCount.Select(strFilter);
                        if (result.Length == 0)
                            dtInvoiceCount.Rows.Add(strItemEntry, 2);
                        else
                            result[0]["Count"] = Convert.ToInt32(result[0]["Count"]) + 1;
                    }
                    else
                    {
                        Hashtable.Add(strItemEntry, string.Empty);
                    }
                }
            }
            if (dtInvoiceCount.Rows.Count == 0)
                return true;
            else
            {
                txtToDt.WriteToLogFile("BILL file validation ", "Duplicate Item Entry in Invoice in file " + filename);
                MailErrorBody = MailErrorBody + distName + ": Duplicate Item Entry in Invoice :-  <br/> ";
                for (int i = 0; i < dtInvoiceCount.Rows.Count; i++)
                {
                    txtToDt.WriteToLogFile(" ", dtInvoiceCount.Rows[i]["Invoice"].ToString() + " - Count " + dtInvoiceCount.Rows[i]["Count"].ToString() ?? "");
                    MailErrorBody = MailErrorBody + dtInvoiceCount.Rows[i]["Invoice"].ToString() + " <br/> ";
                }
                return false;
            }
        }

        /// <summary>
        /// Dispatches on FILETYPE; for anything other than CSV it returns true without inspecting
        /// the file. An exception here is logged and leaves ret at true.
        /// </summary>
        public bool validateADPRFile(string folderpath, string customer, string filename, DataTable dtCommon, string strFileType)
        {
            bool ret = true;
            try
            {
                DataTable dtData = new DataTable();
                if (FILETYPE.ToUpper() == "CSV")
                {
                    ret = validateADPRFileCSV(folderpath, customer, filename, dtCommon, strFileType);
                }
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("validateADPRFile Error ", ex.Message);
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the file parses, has one column per layout row in dtCommon, and
        /// passes the blank, required, integer and duplicate-code checks. On success it replaces
        /// dtRETAILER or dtPRODUCT. Any exception is logged and gives false.
        /// </summary>
        public bool validateADPRFileCSV(string folderpath, string customer, string filename, DataTable dtCommon, string strFileType)
        {
            bool ret = true;
            try
            {
                int width;
                width = 0;

                // Layout rows are expected in file column order. Their indexes are gathered for
                // the integer check, and a WIDTH that is not a number throws and ends in the
                // catch.
                VERIFYINTEGER = "";
                for (int i = 0; i < dtCommon.Rows.Count; i++)
                {
                    width = width + int.Parse(dtCommon.Rows[i]["WIDTH"].ToString());
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "INTEGER")
                        VERIFYINTEGER = VERIFYINTEGER + System.Convert.ToString(i) + ",";
                }
                // Rows 1 and 4 typed INTEGER give "1,4,", which splits into "1", "4" and a
                // trailing empty entry. That trailing entry is why the loop below stops at Length
                // - 1.
                strArrVERIFYINTEGER = VERIFYINTEGER.Split(',');
                // Only "AD" and "PR" prepare the reader through txtToDt; any other type goes
                // straight to parsing.
                if (strFileType == "AD")
                    txtToDt.iniFileCreationADCSV(folderpath, filename, FIELDSEPARATOR);
                if (strFileType == "PR")
                    txtToDt.iniFileCreationPRCSV(folderpath, filename, FIELDSEPARATOR);

                DataTable dtData = new DataTable();

                string encType = "";
                string contents = "";
                // The whole file is read once, only to learn its encoding, and the text is then
                // dropped. The reader is also stored in the field r.
                using (StreamReader reader = r = new StreamReader(folderpath + "/" + filename, System.Text.Encoding.GetEncoding(1252)))
                {
                    contents = r.ReadToEnd();
                    // Reading with code page 1252 requested, CurrentEncoding can change after
                    // reading if the reader detects a byte order mark.
                    _Detected = r.CurrentEncoding;
                    encType = _Detected.WebName;
                }
                r.Close();
                r.Dispose();
                contents = "";
                txtToDt.delimiter = COLUMNSEPARATOR;
                // Parsing happens only when the encoding name equals this exact string; any other
                // value leaves dtData null and the file is reported invalid below.
                if (encType == "Windows-1252")
                {
                    dtData = txtToDt.ReadCSVToTable(folderpath, filename, strFileType, DISTDATEFORMAT);
                }
                else
                {
                    dtData = null;
                }

                if (dtData != null)
                {
                    // An empty table marks the file as failed, but the checks below still run.
                    if (dtData.Rows.Count == 0)
                        ret = false;

                    if (dtData.Columns.Count == dtCommon.Rows.Count)
                    {
                        // Up to three leading rows with both CODE and NAME blank are removed, and
                        // only when there are more than two rows. For example, 5 rows with 2 blank
                        // at the top leave 3.
                        if (dtData.Rows.Count > 2)
                        {
                            for (int y = 0; y <= 2; y++)
                            {
                                if (dtData.Rows.Count > 0)
                                    if (dtData.Rows[0]["CODE"].ToString() == "" && dtData.Rows[0]["NAME"].ToString() == "")
                                        dtData.Rows.Remove(dtData.Rows[0]);
                            }
                        }
                        // Up to three trailing rows are removed when CODE is blank, whatever NAME
                        // holds.
                        if (dtData.Rows.Count > 0)
                        {
                            for (int y = 0; y <= 2; y++)
                            {
                                if (dtData.Rows.Count > 0)
                                    if (dtData.Rows[dtData.Rows.Count - 1]["CODE"].ToString() == "")
                                        dtData.Rows.Remove(dtData.Rows[dtData.Rows.Count - 1]);
                            }
                        }


                        // The outer loop walks layout columns and the inner loop walks data rows,
                        // so a column's value is read by position i.
                        for (int i = 0; i < dtCommon.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtData.Rows.Count; j++)
                            {
                                bool flag = true;

                                // A row whose CODE is blank and whose NAME is blank or equal to
                                // newPageCharacter fails the file. It is logged with a 1-based row
                                // number but not added to MailErrorBody.
                                if (dtData.Rows[j]["CODE"].ToString() == "" && (dtData.Rows[j]["NAME"].ToString() == "" || dtData.Rows[j]["NAME"].ToString() == newPageCharacter))
                                {
                                    flag = false;
                                    ret = false;
                                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "CODE is blank at row= " + System.Convert.ToString(j + 1));
                                    break;
                                }

                                if (flag == true)
                                {
                                    // A trimmed empty value fails only when the layout row's
                                    // REQUIRED is "YES".
                                    if (dtData.Rows[j][i].ToString().Trim() == "" && dtCommon.Rows[i]["REQUIRED"].ToString() == "YES")
                                    {
                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Required data in " + filename + " is blank at column=" + dtData.Columns[i].ColumnName + " : row= " + System.Convert.ToString(j + 1));
                                        MailErrorBody = MailErrorBody + distName + ": Required data in " + filename + " is blank at column=" + dtData.Columns[i].ColumnName + " : row= " + System.Convert.ToString(j + 1) + " <br/> ";
                                        ret = false;
                                        break;
                                    }
                                    // Checks whether column i is one of the INTEGER columns.
                                    for (int k = 0; k < strArrVERIFYINTEGER.Length - 1; k++)
                                    {
                                        if (strArrVERIFYINTEGER[k] == i.ToString())
                                        {
                                            int ii;
                                            string currentStr = dtData.Rows[j][i].ToString();
                                            // Spaces are removed first, so "1 200" passes as 1200,
                                            // while "12.5" fails int.TryParse. An empty value is
                                            // not checked here.
                                            if (currentStr.Contains(" "))
                                                currentStr = currentStr.Replace(" ", String.Empty);
                                            if (flag == true)
                                                if (currentStr != "")
                                                {
                                                    if (!int.TryParse(currentStr, out ii))
                                                    {
                                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Number in " + filename + " is at column=" + dtData.Columns[i].ColumnName + " : row= " + System.Convert.ToString(j + 1));
                                                        MailErrorBody = MailErrorBody + distName + ": Invalid Number in " + filename + " is at column=" + dtData.Columns[i].ColumnName + " : row= " + System.Convert.ToString(j + 1) + " <br/> ";
                                                        ret = false;
                                                        break;
                                                    }
                                                }
                                        }
                                    }
                                }
                                // ret is never reset, so after the first failure every later
                                // column stops after its first row.
                                if (ret == false)
                                {
                                    break;
                                }
                            }
                        }

                        // Duplicate codes are checked even after an earlier failure; the match
                        // ignores case, as ReturnDuplicateRows shows.
                        DataTable dtDuplicates = ReturnDuplicateRows(dtData, "CODE");
                        if (dtDuplicates.Rows.Count > 0)
                        {
                            ret = false;
                            for (int i = 0; i < dtDuplicates.Rows.Count; i++)
                            {
                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Duplicate code " + dtDuplicates.Rows[i]["CODE"].ToString() + " in " + filename + " - Count " + dtDuplicates.Rows[i]["Count"].ToString() ?? "");
                                MailErrorBody = MailErrorBody + distName + ": Duplicate code " + dtDuplicates.Rows[i]["CODE"].ToString() + " in " + filename + " <br/> ";
                            }
                        }

                        // Only a fully valid table replaces dtRETAILER or dtPRODUCT, which
                        // validateAndCreateCSV later searches.
                        if (ret == true)
                        {
                            if (strFileType == "AD")
                                dtRETAILER = dtData;
                            if (strFileType == "PR")
                                dtPRODUCT = dtData;
                        }
                    }
                    else
                    {
                        // A column count that differs from the layout fails the file, and none of
                        // the row checks run.
                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid no. of Columns in " + filename + " ");
                        MailErrorBody = MailErrorBody + distName + ": Invalid no. of Columns in " + filename + " <br/> ";
                        ret = false;
                    }
                }//end if(dtData!=null)
                else
                {
                    // A null table after the encoding matched means ReadCSVToTable returned null;
                    // otherwise the log records the encoding name that was found.
                    if (encType == "Windows-1252")
                    {
                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + " ");
                        ret = false;
                    }
                    else
                    {
                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + ", with Unicode characters and encoding = " + encType);
                        ret = false;
                    }
                }
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("validateADPRFileCSV Error ", ex.Message);
                ret = false;
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Counts values of colName that occur more than once, ignoring case. For example, "ab",
        /// "AB" and "Ab" give one row with Code "AB" and Count 3. An exception is logged, and the
        /// rows gathered so far are returned.
        /// </summary>
        public DataTable ReturnDuplicateRows(DataTable dTable, string colName)
        {
            System.Collections.Hashtable Hashtable = new System.Collections.Hashtable();
            DataTable dTableDup = new DataTable();
            dTableDup.Columns.Add("Code");
            dTableDup.Columns.Add("Count", typeof(int));
            try
            {
                // Upper-cased values go into the Hashtable on first sight. The first repeat adds a
                // row with Count 2, and each later repeat adds one.
                foreach (DataRow dRow in dTable.Rows)
                {
                    if (Hashtable.Contains(dRow[colName].ToString().ToUpper()))
                    {
                        string strFilter = "code" + " = '" + dRow[colName].ToString().ToUpper().Replace("'", "''") + "'";
                        DataRow[] result = dTableDup.Select(strFilter);
                        if (result.Length == 0)
                            dTableDup.Rows.Add(dRow[colName].ToString().ToUpper(), 2);
                        else
                            result[0]["Count"] = Convert.ToInt32(result[0]["Count"]) + 1;

                    }
                    else
                        Hashtable.Add(dRow[colName].ToString().ToUpper(), String.Empty);

                }
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("Error in ReturnDuplicateRow ", ex.Message);
            }

            return dTableDup;
        }

        /// <summary>
        /// Returns the CSV check result, or false if anything throws, including a FINYEARMONTH that
        /// DateTime.Parse cannot read. With flagApplyCutOffDateDiff set it also sets the cut-off
        /// flags. OnApplicationExit runs on every path out of the method.
        /// </summary>
        public bool validateINOTDNFile(string folderpath, string sales, string filename, DataTable dtCommon, string strFileType)
        {
            bool ret = true;
            bool retVal = true;
            try
            {
                // FINMonth is parsed before any other step, so an unparseable FINYEARMONTH makes
                // the method fail before the file is checked.
                DateTime FINMonth = DateTime.Parse(FINYEARMONTH);                                
                DataTable dtData = new DataTable();
                if (FILETYPE.ToUpper() == "CSV")
                {
                    ret = validateINOTDNFileCSV(folderpath, sales, filename, dtCommon, strFileType);
                }

                // Cut-off handling runs only after the CSV check passed.
                if (flagApplyCutOffDateDiff)
                {
                    if (ret == true)
                    {
                        if (this.dtSALES != null)
                        {
                            DataTable dtFilterSales = new DataTable();
                            // dtFilterSales is the same object as dtSALES. The added column, the
                            // quote replacement and the reformatted dates all change dtSALES
                            // itself.
                            dtFilterSales = this.dtSALES;

                            if (dtFilterSales.Rows.Count > 0)
                            {
                                // DateStr is added only when there are rows, and is removed again
                                // after MIN and MAX are computed.
                                dtFilterSales.Columns.Add("DateStr", typeof(System.DateTime));
                                foreach (DataRow row in dtFilterSales.Rows)
                                {
                                    DateTime voucherDate = new DateTime();

                                    // ParseExact throws on a voucherdate that does not match
                                    // DISTDATEFORMAT, and the catch then makes the method return
                                    // false.
                                    voucherDate = DateTime.ParseExact(row["voucherdate"].ToString(), this.DISTDATEFORMAT, System.Globalization.CultureInfo.InvariantCulture);
                                    row["DateStr"] = voucherDate;
                                    

                                    // Single quotes in vendor codes are replaced with two
                                    // backticks.
                                    if (row["vendorcode"].ToString().Contains("'"))
                                    {
                                        row["vendorcode"] = row["vendorcode"].ToString().Replace("'", "``");
                                    }


                                    DateTime dateStr1;
                                    // Voucherdate and ExpiryDate are rewritten in
                                    // strCommonDateFormat only when they parse with
                                    // strDistDateFormat; otherwise they are left as they were.
                                    if (DateTime.TryParseExact(row["Voucherdate"].ToString(), this.strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateStr1))
                                    {
                                        row["Voucherdate"] = dateStr1.ToString(this.strCommonDateFormat);
                                    }

                                    if (DateTime.TryParseExact(row["ExpiryDate"].ToString(), this.strDistDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateStr1))
                                    {
                                        row["ExpiryDate"] = dateStr1.ToString(this.strCommonDateFormat);
                                    }


                                }
                            }
                            string salesMinDate = "";
                            string salesMaxDate = "";

                            DateTime salesDate;
                            if (dtFilterSales.Rows.Count > 0)
                            {
                                // The earliest and latest voucher dates come from the DateStr
                                // column and are stored as strings in strCommonDateFormat. An
                                // empty table leaves both strings empty.
                                salesDate = Convert.ToDateTime(dtFilterSales.Compute("MIN(DateStr)", "").ToString());
                                salesMinDate = salesDate.ToString(this.strCommonDateFormat);
                                salesDate = Convert.ToDateTime(dtFilterSales.Compute("MAX(DateStr)", "").ToString());
                                salesMaxDate = salesDate.ToString(this.strCommonDateFormat);


                                dtFilterSales.Columns.Remove("DateStr");

                                
                            }
                            // With no sales dates, both values stay at DateTime's default, which
                            // is MinValue.
                            DateTime dtSalesMin =new DateTime();
                            DateTime dtSalesMax = new DateTime();
                            if (salesMinDate != "")
                            {
                                dtSalesMin = DateTime.ParseExact(salesMinDate, this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            if (salesMaxDate != "")
                            {
                                dtSalesMax = DateTime.ParseExact(salesMaxDate, this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                // With POSTDATECHECK "YES", future dates are kept. Otherwise a
                                // maximum on or after today is lowered to today, so a future-dated
                                // row counts as today.
                                if (POSTDATECHECK.ToUpper().Equals("YES"))
                                {
                                    dtSalesMax = DateTime.ParseExact(salesMaxDate, this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    if (dtSalesMax >= DateTime.Today.Date)
                                    {
                                        dtSalesMax = DateTime.Today.Date;
                                        // The round trip through strCommonDateFormat keeps only
                                        // the parts that format prints.
                                        dtSalesMax = DateTime.ParseExact(dtSalesMax.ToString(this.strCommonDateFormat), this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }
                            }

                            // The file period comes from txtToDt's from and to strings; an empty
                            // string leaves the date at MinValue.
                            if (!string.IsNullOrEmpty(txtToDt.strFileFromDate))
                                FileStartDate = DateTime.ParseExact(txtToDt.strFileFromDate, this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            else
                                FileStartDate = new DateTime();


                            if (!string.IsNullOrEmpty(txtToDt.strFileToDate))
                                FileToDate = DateTime.ParseExact(txtToDt.strFileToDate, this.strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            else
                                FileToDate = new DateTime();

                            // Month-year keys in M-yyyy form, without leading zeros, compare the
                            // file's start month with the month of the earliest sale.
                            string FileMonthYear = FileStartDate.Month.ToString() + "-" + FileStartDate.Year.ToString();
                            string DateMonthYear = dtSalesMin.Month.ToString() + "-" + dtSalesMin.Year.ToString();
                            // When both file dates are set and the months agree, the sales range
                            // is widened to cover the file's stated period.
                            if (FileStartDate > DateTime.MinValue && FileToDate > DateTime.MinValue)
                            {
                                if (FileMonthYear == DateMonthYear)
                                {
                                    if (FileStartDate < dtSalesMin)
                                        dtSalesMin = FileStartDate;
                                    if (FileToDate > dtSalesMax)
                                        dtSalesMax = FileToDate;
                                }
                            }

                            // The cut-off test needs real sales dates and isDiffImportDist.
                            if (salesMaxDate != "" && salesMinDate != "")
                            {
                                if (isDiffImportDist)
                                {
                                    if (strDiffCutOffDate != "")
                                    {
                                        DateTime diffCutOffDate = DateTime.Parse(strDiffCutOffDate);

                                        // Take sales from day 1 to day 10 of a month. A cut-off on
                                        // day 5 falls inside the range and marks the file for
                                        // differential handling.
                                        if (diffCutOffDate.Date > dtSalesMin.Date && diffCutOffDate.Date <= dtSalesMax.Date)
                                        {
                                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend ");
                                            MailErrorBody = MailErrorBody + distName + "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend  <br/> ";
                                            returnPeriodFlag = false;
                                            isFileForDiff = true;
                                        }
                                        // A cut-off on day 11, the day after the maximum, also
                                        // sets isFileForDiff. A later day, such as 20, sets
                                        // isFileForOld instead. A cut-off on or before the minimum
                                        // sets no flag.
                                        if (diffCutOffDate.Date > dtSalesMax.Date)
                                        {
                                            if (dtSalesMax.AddDays(1).Date == diffCutOffDate.Date)
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend ");
                                                MailErrorBody = MailErrorBody + distName + "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend  <br/> ";
                                                returnPeriodFlag = false;
                                                isFileForDiff = true;
                                            }
                                            else
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend ");
                                                MailErrorBody = MailErrorBody + distName + "File is not valid for differential import, as data is invalid as per DiffCutOffDate " + diffCutOffDate.ToString("dd/MMM/yyyy") + ", Import from frontend  <br/> ";
                                                returnPeriodFlag = false;
                                                isFileForOld = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty strDiffCutOffDate marks the file for
                                        // differential handling without any date comparison.
                                        returnPeriodFlag = false;
                                        isFileForDiff = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A null dtSALES gives the same flags as an empty cut-off date.
                            returnPeriodFlag = false;
                            isFileForDiff = true;
                        }
                    }
                }
                // The normal path returns the CSV result; retVal is used only after the catch.
                return ret;
            }
            catch (Exception ex)
            {
                txtToDt.WriteToLogFile("validateINDNOTFile Error ", ex.Message);
                retVal = false;
            }
            finally
            {
                // This call runs after both the normal return and the catch, so OnApplicationExit
                // has run before control reaches the caller.
                OnApplicationExit(null, null);
            }
            return retVal;
        }
        #endregion
	}
}
