/*
 * Checks delimited sales, bill and customer files against a definition table whose rows give each
 * column's WIDTH, DATATYPE and REQUIRED flag, in the same order as the file's columns. Each
 * validator turns the definition rows into lists of column indexes per data type and has txtToDt
 * prepare the file for its type. It then reads the file once as Windows-1252 to learn whether a
 * byte order mark switches the encoding, loads it through txtToDt.ReadCSVToTable and checks every
 * cell. Failures are logged, and most sales and bill failures are also appended to MailErrorBody;
 * a passing table is kept in dtSALES or dtBILL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
namespace FileInspection {
    public partial class MainForm : Form {
        /// <summary>
        /// Validates a sales-type file and returns true only when every check passes; on success
        /// the checked table is kept in dtSALES. strFileType selects the preparation call: DN, RT
        /// and CP each have their own, and any other value takes the fourth. Any exception is
        /// caught, logged with its message and turns the result false. Such exceptions include a
        /// WIDTH that is not an integer, a missing voucher column, an unparsable strArrValidDates
        /// entry or a file range that does not match strCommonDateFormat.
        /// </summary>
        public bool validateINOTDNFileCSV(string FOLDERPATH, string sales, string filename, DataTable dtCommon, string strFileType) {
            bool blnAddFile = true;
            string detected = "";
            string content = "";
            try {
                int totalwidth = 0;
                // The index lists are MainForm fields shared with the other validators, so they
                // are cleared here first; otherwise indexes from an earlier definition table would
                // carry over into this file's checks.
                VERIFYNUMERIC = "";
                DATEFORMATVERIFY = "";
                VERIFYINTEGER = "";
                DATEVERIFY = "";
                VERIFYDECIMAL = "";
                DataTable dt;
                // One pass over the definitions sums WIDTH and appends each column index to the
                // list for its DATATYPE. WIDTH must be an integer string or int.Parse throws into
                // the catch. The DATATYPE match is exact and case-sensitive, so a type written in
                // lower case adds the column to no list.
                for (int i = 0; i < dtCommon.Rows.Count; i++)
                {
                    totalwidth += int.Parse(dtCommon.Rows[i]["WIDTH"].ToString());
                    // Example: NUMERIC definitions at rows 0 and 3 build VERIFYNUMERIC as "0,3,".
                    // A column whose type is none of the five listed gets no type check, only the
                    // blank and required tests.
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "NUMERIC") VERIFYNUMERIC = VERIFYNUMERIC + Convert.ToString(i) + ",";
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DATE") DATEVERIFY = DATEVERIFY + Convert.ToString(i) + ",";
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DATEPERIOD") DATEFORMATVERIFY = DATEFORMATVERIFY + Convert.ToString(i) + ",";
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "INTEGER") VERIFYINTEGER = VERIFYINTEGER + Convert.ToString(i) + ",";
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DECIMAL") VERIFYDECIMAL = VERIFYDECIMAL + Convert.ToString(i) + ",";
                }
                // Splitting keeps the empty item after the last comma, so "0,3," becomes
                // ["0","3",""] and an empty list becomes [""]. Every check loop below therefore
                // stops at Length - 1, which skips that empty item and makes an empty list run no
                // iterations.
                strArrVERIFYINTEGER = VERIFYINTEGER.Split(',');
                strArrVERIFYNUMERIC = VERIFYNUMERIC.Split(',');
                strArrDATEFORMATVERIFY = DATEFORMATVERIFY.Split(',');
                strArrDATEVERIFY = DATEVERIFY.Split(',');
                strArrVERIFYDECIMAL = VERIFYDECIMAL.Split(',');
                dt = new DataTable();

                if (blnAddFile)
                {
                    // The preparation call for the file type runs before this method reads the
                    // file and is handed FIELDSEPARATOR. The table read further down uses
                    // COLUMNSEPARATOR instead.
                    if (strFileType == "DN")
                    {
                        txtToDt.iniFileCreationDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    else if (strFileType == "RT")
                    {
                        txtToDt.iniFileCreationRTCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    else if (strFileType == "CP")
                    {
                        txtToDt.iniFileCreationCOMDNCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    else
                    {
                        txtToDt.iniFileCreationINCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                    }
                    string header = "";

                    // The StreamReader(path, encoding) constructor also honours a byte order mark,
                    // so after the read CurrentEncoding reports Windows-1252 only when the file
                    // had no UTF-8, UTF-16 or UTF-32 mark. Its WebName is the string every later
                    // encoding branch compares against.
                    using (r = new StreamReader(FOLDERPATH + "/" + filename, Encoding.GetEncoding(1252)))
                    {
                        header = r.ReadLine();
                        // ReadLine strips the line break, so content is the first line joined
                        // directly to the rest of the file. It is used only for the DATERANGE
                        // search below.
                        content = header + r.ReadToEnd();
                        _Detected = r.CurrentEncoding;
                        detected = _Detected.WebName;
                    }
                    r.Close();
                    r.Dispose();

                    // An empty file yields a null first line. Turning it into an empty string lets
                    // Split run, giving one field and sending the file down the plain path.
                    if (String.IsNullOrEmpty(header))
                        header = "";
                    // A first line with exactly three comma-separated fields requires the word
                    // DATERANGE somewhere in the file, matched without regard to case through
                    // ToUpper. Example: a first line "x,y,z" with DATERANGE nowhere in the file is
                    // rejected, while a two- or four-field first line is never tested for it.
                    if (header.Split(',').Length == 3)
                    {
                        if (content.ToUpper().Contains("DATERANGE"))
                        {
                            content = "";
                            // content is reset because only the INVALID_DATERANGE marker is read
                            // later. A file whose encoding came back as anything other than
                            // Windows-1252 leaves dt null, which leads to the Unicode message in
                            // the final else branch.
                            txtToDt.delimiter = COLUMNSEPARATOR;
                            if (detected == "Windows-1252")
                            {
                                dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, strFileType, DISTDATEFORMAT);
                            }
                            else
                            {
                                dt = null;
                            }
                        }
                        else
                        {
                            // The marker lets the dt == null branch below recognise this case
                            // without reporting it twice. The message is written here, both to the
                            // log and to the mail body, and the file fails before any table is
                            // loaded.
                            content = "INVALID_DATERANGE";
                            dt = null;
                            blnAddFile = false;
                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Required data with keyword DATERANGE not provided at line 1");
                            MailErrorBody = MailErrorBody + distName + ": Required data with keyword DATERANGE not provided at line 1 <br/> ";
                        }
                    }
                    else
                    {
                        // Any other first-line shape skips the DATERANGE rule. It is loaded with
                        // the same delimiter and encoding test as the three-field case.
                        content = "";
                        txtToDt.delimiter = COLUMNSEPARATOR;
                        if (detected == "Windows-1252")
                        {
                            dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, strFileType, DISTDATEFORMAT);
                        }
                        else
                        {
                            dt = null;
                        }
                    }
                }
                // A loaded table is checked only when its column count equals the number of
                // definition rows. Every check below addresses a definition and a cell by the same
                // position i, so the two must line up one to one.
                if (dt != null)
                {
                    if (dt.Columns.Count == dtCommon.Rows.Count)
                    {
                        // Leading filler rows are removed only when the table has more than two
                        // rows. Up to three first rows are dropped while both Vouchernumber and
                        // VoucherDate are empty, and the first row holding either value stops all
                        // further removal. DataTable column lookup falls back to a
                        // case-insensitive match, so these names and VOUCHERNUMBER reach the same
                        // column.
                        if (dt.Rows.Count > 2)
                        {
                            for (int k = 0; k <= 2; k++)
                            {
                                if (dt.Rows.Count > 0)
                                    if (dt.Rows[0]["Vouchernumber"].ToString() == "" && dt.Rows[0]["VoucherDate"].ToString() == "")
                                        dt.Rows.Remove(dt.Rows[0]);
                            }
                        }
                        // Trailing filler uses an OR, unlike the AND above, so a final row missing
                        // only its VoucherDate is removed as well. Example: a table ending in two
                        // blank rows loses both. The third pass then removes the row before them
                        // only if it too lacks one of the two values.
                        if (dt.Rows.Count > 0)
                        {
                            for (int k = 0; k <= 2; k++)
                            {
                                if (dt.Rows.Count > 0)
                                    if (dt.Rows[dt.Rows.Count - 1]["Vouchernumber"].ToString() == "" || dt.Rows[dt.Rows.Count - 1]["VoucherDate"].ToString() == "")
                                        dt.Rows.Remove(dt.Rows[dt.Rows.Count - 1]);
                            }
                        }

                        // Checks run column by column (i) and, inside a column, row by row (j).
                        // The blank tests use trimmed text, but the type checks parse the
                        // untrimmed cell, which matters for the date length comparison.
                        for (int i = 0; i < dtCommon.Rows.Count; i++)
                        {
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                bool blnloop = true;
                                string strRequired = dtCommon.Rows[i]["REQUIRED"].ToString();
                                string strdata = dt.Rows[j][i].ToString().Trim();

                                // A row without a voucher number fails here when its current cell
                                // is empty or equals newPageCharacter and the column is marked
                                // required; REQUIRED is compared in any case. This failure is
                                // logged but not mailed. The break ends the row scan for this
                                // column.
                                if (dt.Rows[j]["VOUCHERNUMBER"].ToString() == "" && (strdata == "" || strdata == newPageCharacter))
                                {
                                    if (strRequired.ToUpper() == "YES")
                                    {
                                        blnloop = false;
                                        blnAddFile = false;
                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Voucher Number is blank at row= " + Convert.ToString(j + 1));
                                        break;
                                    }
                                }

                                if (blnloop)
                                {
                                    // Here REQUIRED must equal YES exactly, so a lower-case yes
                                    // counts in the voucher test above but not in this one. This
                                    // failure and every one below it go both to the log and to
                                    // MailErrorBody.
                                    if (dt.Rows[j][i].ToString().Trim() == "" && dtCommon.Rows[i]["REQUIRED"].ToString() == "YES")
                                    {
                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Required data blank in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                        MailErrorBody = MailErrorBody + distName + ": Required data blank in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                        blnAddFile = false;
                                        break;
                                    }

                                    // The quantity rules run once per row, while the current
                                    // column is named exactly salequantity. They read freequantity
                                    // and prst by name from the same row, so a file type lacking
                                    // those columns throws into the catch when it reaches this
                                    // column.
                                    if (dt.Columns[i].ColumnName == "salequantity")
                                    {
                                        double qty;
                                        // The sale value must parse, and free must be empty or
                                        // parse; their sum must not be zero. Example: sale 0 with
                                        // free empty totals 0 and fails, as does sale 5 with free
                                        // -5; sale 0 with free 2 passes. Parsing uses the current
                                        // culture.
                                        if (double.TryParse(dt.Rows[j]["salequantity"].ToString(), out qty) && (string.IsNullOrEmpty(dt.Rows[j]["freequantity"].ToString()) || double.TryParse(dt.Rows[j]["freequantity"].ToString(), out qty)))
                                        {
                                            double totalqty = double.Parse(dt.Rows[j]["salequantity"].ToString()) + (string.IsNullOrEmpty(dt.Rows[j]["freequantity"].ToString()) ? 0d : double.Parse(dt.Rows[j]["freequantity"].ToString()));
                                            if (totalqty == 0)
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Sale & Free is 0 at row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + " (" + strFileType + "): Sale & Free is 0 at row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Sale or Free is not Numeric at row= " + Convert.ToString(j + 1));
                                            MailErrorBody = MailErrorBody + distName + " (" + strFileType + "): Sale or Free is not Numeric at row= " + Convert.ToString(j + 1) + " <br/> ";
                                            blnAddFile = false;
                                            break;
                                        }
                                        double amount;
                                        // A negative sale quantity with a positive prst fails. A
                                        // zero or negative prst passes, and a prst that does not
                                        // parse skips this rule entirely. Example: sale -2 with
                                        // prst 150 fails, while sale -2 with prst -150 passes.
                                        if (double.TryParse(dt.Rows[j]["salequantity"].ToString(), out qty) && double.TryParse(dt.Rows[j]["prst"].ToString(), out amount))
                                        {
                                            double saleqty = double.Parse(dt.Rows[j]["salequantity"].ToString());
                                            if (saleqty < 0 && amount > 0)
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "When Qty < 0, Amount must be < 0 at row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + " (" + strFileType + "): When Qty < 0, Amount must be < 0 at row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }
                                        }
                                    }

                                    // Each type loop looks for the current column i in its index
                                    // list. A break here leaves only the k loop, so the remaining
                                    // checks for this cell still run before the blnAddFile test at
                                    // the end of the row stops the scan. An empty cell fails these
                                    // parses even when the column is not required.
                                    for (int k = 0; k < strArrVERIFYNUMERIC.Length - 1; k++)
                                    {
                                        double iChk = 0;
                                        if (strArrVERIFYNUMERIC[k] == i.ToString())
                                        {
                                            if (!double.TryParse(dt.Rows[j][i].ToString(), out iChk))
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYNUMERIC[k])].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + ": Invalid Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYNUMERIC[k])].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }
                                        }
                                    }

                                    // int.TryParse accepts only whole numbers, so a value such as
                                    // 2.0 in an INTEGER column fails. Its message text is the same
                                    // as the NUMERIC one.
                                    for (int k = 0; k < strArrVERIFYINTEGER.Length - 1; k++)
                                    {
                                        if (strArrVERIFYINTEGER[k] == i.ToString())
                                        {
                                            int iChk = 0;
                                            if (!int.TryParse(dt.Rows[j][i].ToString(), out iChk))
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYINTEGER[k])].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + ": Invalid Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYINTEGER[k])].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }
                                        }
                                    }

                                    // DECIMAL columns are parsed as float under the current
                                    // culture. This accepts fractions and exponent forms but still
                                    // rejects blanks.
                                    for (int k = 0; k < strArrVERIFYDECIMAL.Length - 1; k++)
                                    {
                                        if (strArrVERIFYDECIMAL[k] == i.ToString())
                                        {
                                            float iChk = 0;
                                            if (!float.TryParse(dt.Rows[j][i].ToString(), out iChk))
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Decimal Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYDECIMAL[k])].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + ": Invalid Decimal Number in " + filename + " is at column=" + dt.Columns[int.Parse(strArrVERIFYDECIMAL[k])].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }
                                        }
                                    }

                                    // A DATEPERIOD cell must match DISTDATEFORMAT in length, parse
                                    // exactly in that format and fall after 1900-01-01. It must
                                    // also not be earlier than the first valid date and, when both
                                    // file bounds are known, lie inside them. A date later than
                                    // today is also flagged.
                                    for (int k = 0; k < strArrDATEFORMATVERIFY.Length - 1; k++)
                                    {
                                        if (strArrDATEFORMATVERIFY[k] == i.ToString())
                                        {
                                            DateTime dateValue;
                                            dateValue = new DateTime();
                                            // strArrValidDates[0] is parsed with the current
                                            // culture for every DATEPERIOD cell. An empty array or
                                            // unparsable text throws into the catch.
                                            DateTime ValidDate = DateTime.Parse(strArrValidDates[0]);
                                            // The length test comes first and uses the untrimmed
                                            // text. Example: with the ten-character format
                                            // dd/MM/yyyy, a value written with single-digit day
                                            // and month has eight characters and goes to the
                                            // Invalid Date 3 branch without being parsed.
                                            if (dt.Rows[j][i].ToString().Length == DISTDATEFORMAT.Length)
                                            {
                                                string strInvDate = dt.Rows[j][i].ToString();
                                                // A failed exact parse logs Invalid Date 1 and
                                                // leaves the k loop. The later tests are skipped for
                                                // this cell because the break bypasses them.
                                                if (!DateTime.TryParseExact(dt.Rows[j][i].ToString(), DISTDATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                                                {
                                                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 1 in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                    MailErrorBody = MailErrorBody + distName + ": Invalid Date 1 in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                    blnAddFile = false;
                                                    break;
                                                }
                                                // With POSTDATECHECK set to YES in any case, a date
                                                // after today fails the file. Otherwise a future
                                                // date is accepted and only recorded. In both cases
                                                // IsPostDatedData is set true; this method never
                                                // clears it.
                                                if (POSTDATECHECK.ToUpper().Equals("YES"))
                                                {
                                                    if (dateValue > DateTime.Today)
                                                    {
                                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invoice Date 2 in " + filename + " can not be greater than today at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                        MailErrorBody = MailErrorBody + distName + ": Invalid Date 2 in " + filename + " can not be greater than today at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                        IsPostDatedData = true;
                                                        blnAddFile = false;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    if (dateValue > DateTime.Today)
                                                    {
                                                        IsPostDatedData = true;
                                                    }
                                                }

                                                // The lower bound is strict: a date of exactly
                                                // 1900-01-01 lands in the else branch as Invalid
                                                // Date 5. Later dates must also be on or after
                                                // ValidDate, compared by date only.
                                                DateTime NewValidDate1 = new DateTime(1900, 01, 01);
                                                if (dateValue.Date > NewValidDate1)
                                                {
                                                    if (dateValue.Date < ValidDate.Date)
                                                    {
                                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 4, Not allowed date " + dateValue.ToString("dd/MMM/yyyy") + " Less than " + ValidDate.ToString("dd/MMM/yyyy") + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                        MailErrorBody = MailErrorBody + distName + ": Invalid Date 4, Not allowed date " + dateValue.ToString("dd/MMM/yyyy") + " Less than " + ValidDate.ToString("dd/MMM/yyyy") + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                        blnAddFile = false;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 5, " + strInvDate + " less than 01/Jan/1900 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                    MailErrorBody = MailErrorBody + distName + ": Invalid Date 5," + strInvDate + " less than 01/Jan/1900 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                    blnAddFile = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 3, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                MailErrorBody = MailErrorBody + distName + ": Invalid Date 3, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                blnAddFile = false;
                                                break;
                                            }

                                            // The file's own range comes from
                                            // txtToDt.strFileFromDate and strFileToDate in
                                            // strCommonDateFormat and is reparsed for every
                                            // DATEPERIOD cell. An empty string leaves
                                            // default(DateTime), which equals DateTime.MinValue
                                            // and switches the range test off.
                                            if (!String.IsNullOrEmpty(txtToDt.strFileFromDate))
                                                FileStartDate = DateTime.ParseExact(txtToDt.strFileFromDate, strCommonDateFormat, CultureInfo.InvariantCulture);
                                            else
                                                FileStartDate = default(DateTime);

                                            if (!String.IsNullOrEmpty(txtToDt.strFileToDate))
                                                FileToDate = DateTime.ParseExact(txtToDt.strFileToDate, strCommonDateFormat, CultureInfo.InvariantCulture);
                                            else
                                                FileToDate = default(DateTime);

                                            // The range test applies only when both bounds are
                                            // set, and it is inclusive at both ends. Example: with
                                            // a range of the first to the last of a month, both
                                            // end days pass and the next day fails.
                                            if (FileStartDate > DateTime.MinValue && FileToDate > DateTime.MinValue)
                                            {
                                                if (dateValue.Date < FileStartDate.Date || dateValue.Date > FileToDate.Date)
                                                {
                                                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 5, Not allowed date " + dateValue.ToString("dd/MMM/yyyy") + " Less than " + FileStartDate.ToString("dd/MMM/yyyy") + " or greater than " + FileToDate.ToString("dd/MMM/yyyy") + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                    MailErrorBody = MailErrorBody + distName + ": Invalid Date 5, Not allowed date " + dateValue.ToString("dd/MMM/yyyy") + " Less than " + FileStartDate.ToString("dd/MMM/yyyy") + " or greater than " + FileToDate.ToString("dd/MMM/yyyy") + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                    blnAddFile = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // DATE columns allow blanks and the literal text 01/01/1900.
                                    // Any other value must match DISTDATEFORMAT in length, parse
                                    // exactly and not fall before 1900-01-01. There is no today,
                                    // valid-date or file-range test here, unlike DATEPERIOD.
                                    for (int k = 0; k < strArrDATEVERIFY.Length - 1; k++)
                                    {
                                        if (strArrDATEVERIFY[k] == i.ToString())
                                        {
                                            if (dt.Rows[j][i].ToString().Trim() != "")
                                            {
                                                DateTime dateValue;
                                                string strInvDate = dt.Rows[j][i].ToString();
                                                if (dt.Rows[j][i].ToString() != "01/01/1900")
                                                {
                                                    if (dt.Rows[j][i].ToString().Length == DISTDATEFORMAT.Length)
                                                    {
                                                        if (!DateTime.TryParseExact(dt.Rows[j][i].ToString(), DISTDATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                                                        {
                                                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 5 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                            MailErrorBody = MailErrorBody + distName + ": Invalid Date 5 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                            blnAddFile = false;
                                                            break;
                                                        }
                                                        DateTime NewValidDate1 = new DateTime(1900, 01, 01);
                                                        if (dateValue.Date < NewValidDate1)
                                                        {
                                                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 5, " + strInvDate + " less than 01/Jan/1900 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                            MailErrorBody = MailErrorBody + distName + ": Invalid Date 5," + strInvDate + " less than 01/Jan/1900 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                            blnAddFile = false;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid Date 6, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                        MailErrorBody = MailErrorBody + distName + ": Invalid Date 6, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                                        blnAddFile = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // This break ends only the row loop. The next column still checks
                                // its first row before stopping here again, so further messages
                                // can be added after the first failure.
                                if (!blnAddFile)
                                {
                                    break;
                                }
                            }
                        }
                        // dtSALES is written here only when every check passed. The column-count
                        // failure below does not write it.
                        if (blnAddFile)
                        {
                            dtSALES = dt;
                        }
                    }
                    else
                    {
                        // A column-count mismatch fails the file before any cell is checked, and
                        // the failure is both logged and mailed.
                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid no. of Columns in " + filename + " ");
                        MailErrorBody = MailErrorBody + distName + ": Invalid no. of Columns in " + filename + " <br/> ";
                        blnAddFile = false;
                    }
                }
                else
                {
                    // dt is null after the DATERANGE rejection, after a non-Windows-1252 encoding,
                    // or when ReadCSVToTable returned null. Under Windows-1252 both branches clear
                    // dtSALES, since the DATERANGE case was already reported above.
                    if (detected == "Windows-1252")
                    {
                        if (content == "INVALID_DATERANGE")
                        {
                            blnAddFile = false;
                            dtSALES = null;
                        }
                        else
                        {
                            blnAddFile = false;
                            dtSALES = null;
                        }
                    }
                    else
                    {
                        // An encoding rejection is logged with the detected name, but it is not
                        // added to MailErrorBody.
                        txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + ", with Unicode characters and encoding = " + detected);
                        blnAddFile = false;
                    }
                }
            }
            catch (Exception excep)
            {
                // The log tag here reads validateINDNOTFileCSV, so log searches must use that
                // spelling rather than the method's name.
                txtToDt.WriteToLogFile("validateINDNOTFileCSV Error " + strFileType + ": ", excep.Message);
                blnAddFile = false;
            }
            return blnAddFile;
        }

        /// <summary>
        /// Runs the bill checks only when FILETYPE is CSV, compared without regard to case. For any
        /// other FILETYPE it returns true without reading the file.
        /// </summary>
        public bool validateBILLFile(string folderpath, string sales, string filename, DataTable dtCommon, string strFileType)
        {
            bool blnAddFile = true;
            DataTable dt = new DataTable();
            if (FILETYPE.ToUpper() == "CSV")
            {
                blnAddFile = validateBILLFileCSV(folderpath, sales, filename, dtCommon, strFileType);
            }
            return blnAddFile;
        }

        /// <summary>
        /// Validates a bill file with only the blank-voucher and required-value rules, and keeps
        /// the table in dtBILL when both pass. There is no catch, so exceptions reach the caller;
        /// examples are a non-integer WIDTH or a missing VOUCHERNUMBER column.
        /// </summary>
        public bool validateBILLFileCSV(string FOLDERPATH, string sales, string filename, DataTable dtCommon, string strFileType)
        {
            bool blnAddFile = true;
            string detected = "";
            int totalwidth = 0;
            VERIFYNUMERIC = "";
            DATEFORMATVERIFY = "";
            VERIFYINTEGER = "";
            DATEVERIFY = "";
            DataTable dt;
            // WIDTH must parse as an integer here too. Because this method has no catch, a bad
            // WIDTH throws straight out of the method.
            for (int i = 0; i < dtCommon.Rows.Count; i++)
            {
                totalwidth += int.Parse(dtCommon.Rows[i]["WIDTH"].ToString());
                if (dtCommon.Rows[i]["DATATYPE"].ToString() == "NUMERIC") VERIFYNUMERIC = VERIFYNUMERIC + Convert.ToString(i) + ",";
                if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DATE") DATEVERIFY = DATEVERIFY + Convert.ToString(i) + ",";
                if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DATEPERIOD") DATEFORMATVERIFY = DATEFORMATVERIFY + Convert.ToString(i) + ",";
                if (dtCommon.Rows[i]["DATATYPE"].ToString() == "INTEGER") VERIFYINTEGER = VERIFYINTEGER + Convert.ToString(i) + ",";
            }
            strArrVERIFYINTEGER = VERIFYINTEGER.Split(',');
            strArrVERIFYNUMERIC = VERIFYNUMERIC.Split(',');
            strArrDATEFORMATVERIFY = DATEFORMATVERIFY.Split(',');
            strArrDATEVERIFY = DATEVERIFY.Split(',');
            dt = new DataTable();

            if (blnAddFile)
            {
                txtToDt.iniFileCreationBILLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                // The read only serves to learn whether a byte order mark changed the encoding.
                // Unlike the sales check, there is no first-line or DATERANGE rule, and
                // txtToDt.delimiter is not assigned before ReadCSVToTable.
                using (r = new StreamReader(FOLDERPATH + "/" + filename, Encoding.GetEncoding(1252)))
                {
                    r.ReadToEnd();
                    _Detected = r.CurrentEncoding;
                    detected = _Detected.WebName;
                }
                r.Close();
                r.Dispose();

                if (detected == "Windows-1252")
                {
                    dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, strFileType, DISTDATEFORMAT);
                }
                else
                {
                    dt = null;
                }
            }
            // There is no column-count check and no filler-row trimming. Cells are addressed by
            // definition position i, so a table with fewer columns than definitions throws when i
            // passes its last column.
            if (dt != null)
            {
                for (int i = 0; i < dtCommon.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        bool blnloop = true;
                        string strRequired = dtCommon.Rows[i]["REQUIRED"].ToString();
                        string strdata = dt.Rows[j][i].ToString().Trim();

                        // A row with no voucher number and an empty or newPageCharacter cell fails
                        // whatever the REQUIRED flag says, and it is only logged. Example: a
                        // trailing blank row fails the bill file on the first column.
                        if (dt.Rows[j]["VOUCHERNUMBER"].ToString() == "" && (strdata == "" || strdata == newPageCharacter))
                        {
                            blnloop = false;
                            blnAddFile = false;
                            txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Voucher Number is blank at row= " + Convert.ToString(j + 1));
                            break;
                        }
                        if (blnloop)
                        {
                            // The required test compares with YES exactly. Its failure is both
                            // logged and mailed.
                            if (dt.Rows[j][i].ToString().Trim() == "" && dtCommon.Rows[i]["REQUIRED"].ToString() == "YES")
                            {
                                txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Required data blank in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                MailErrorBody = MailErrorBody + distName + ": Required data blank in " + filename + " is at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1) + " <br/> ";
                                blnAddFile = false;
                                break;
                            }
                        }
                        // As in the sales check, this ends only the current column's row scan.
                        // Each later column still checks its first row before stopping.
                        if (!blnAddFile)
                        {
                            break;
                        }
                    }
                }
                if (blnAddFile)
                {
                    dtBILL = dt;
                }
            }
            else
            {
                // dt is null after a non-Windows-1252 encoding or a null result from
                // ReadCSVToTable. Either way the file fails with a log message only, and dtBILL is
                // not touched.
                if (detected == "Windows-1252")
                {
                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + " ");
                    blnAddFile = false;
                }
                else
                {
                    txtToDt.WriteToLogFile("validate" + strFileType + "File ", "Invalid file " + filename + ", with Unicode characters and encoding = " + detected);
                    blnAddFile = false;
                }
            }
            return blnAddFile;
        }

        /// <summary>
        /// Validates a customer file: every row needs a CODE, required cells must not be blank,
        /// DECIMAL cells must parse as float and DATE cells must match DISTDATEFORMAT. Failures are
        /// logged only, not mailed, and no table is stored. The index lists are local, so the
        /// shared MainForm lists stay as they were. Any exception is caught, logged and returns
        /// false.
        /// </summary>
        public bool validateCLFile(string folderpath, string customer, string filename, DataTable dtCommon, string strFileType)
        {
            bool blnValid = true;
            try
            {
                string strDecimalVerify = "";
                string strDateVerify = "";
                for (int i = 0; i < dtCommon.Rows.Count; i++)
                {
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DECIMAL") strDecimalVerify = strDecimalVerify + Convert.ToString(i) + ",";
                    if (dtCommon.Rows[i]["DATATYPE"].ToString() == "DATE") strDateVerify = strDateVerify + Convert.ToString(i) + ",";
                }
                // Same split rule as the sales check: "2," becomes ["2",""] and an empty list
                // becomes [""], so the loops below stop at Length - 1.
                string[] strArrDecimal = strDecimalVerify.Split(',');
                string[] strArrDate = strDateVerify.Split(',');

                txtToDt.iniFileCreationCLCSV(FOLDERPATH, filename, FIELDSEPARATOR);
                DataTable dt;
                string detected = "";
                using (r = new StreamReader(FOLDERPATH + "/" + filename, Encoding.GetEncoding(1252)))
                {
                    r.ReadToEnd();
                    _Detected = r.CurrentEncoding;
                    detected = _Detected.WebName;
                }
                r.Close();
                r.Dispose();

                // The double-quote character is assigned as txtToDt.delimiter before the table is
                // read.
                txtToDt.delimiter = "\"";
                if (detected == "Windows-1252")
                {
                    dt = txtToDt.ReadCSVToTable(FOLDERPATH, filename, strFileType, DISTDATEFORMAT);
                }
                else
                {
                    dt = null;
                }

                if (dt != null)
                {
                    for (int i = 0; i < dtCommon.Rows.Count; i++)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            bool blnloop = true;
                            // A blank CODE fails the row for every column, regardless of REQUIRED.
                            // The break ends this column's row scan, and the next column starts
                            // again at row 0, so the same row is logged once per column.
                            if (dt.Rows[j]["CODE"].ToString() == "")
                            {
                                blnloop = false;
                                blnValid = false;
                                txtToDt.WriteToLogFile("validate File ", "CODE is blank at row= " + Convert.ToString(j + 1));
                                break;
                            }
                            if (blnloop)
                            {
                                // REQUIRED must equal YES exactly. Breaking here also ends the row
                                // scan for this column only.
                                if (dt.Rows[j][i].ToString().Trim() == "" && dtCommon.Rows[i]["REQUIRED"].ToString() == "YES")
                                {
                                    txtToDt.WriteToLogFile("validate File ", "Required data is blank at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                    blnValid = false;
                                    break;
                                }

                                // A decimal or date failure leaves only its k loop, and nothing
                                // stops on blnValid. The remaining rows of the column are still
                                // checked, so several problems can be logged in one pass.
                                for (int k = 0; k < strArrDecimal.Length - 1; k++)
                                {
                                    if (strArrDecimal[k] == i.ToString())
                                    {
                                        float iChk = 0;
                                        if (!float.TryParse(dt.Rows[j][i].ToString(), out iChk))
                                        {
                                            txtToDt.WriteToLogFile("validate File ", "Invalid Decimal Number is at column=" + dt.Columns[int.Parse(strArrDecimal[k])].ColumnName + " : row= " + Convert.ToString(j + 1));
                                            blnValid = false;
                                            break;
                                        }
                                    }
                                }

                                // Date cells follow the DATE rules of the sales check: a blank
                                // cell or the literal text 01/01/1900 is skipped. Any other value
                                // must match DISTDATEFORMAT in length and parse exactly, with no
                                // 1900 lower bound here.
                                for (int k = 0; k < strArrDate.Length - 1; k++)
                                {
                                    if (strArrDate[k] == i.ToString())
                                    {
                                        if (dt.Rows[j][i].ToString().Trim() != "")
                                        {
                                            if (dt.Rows[j][i].ToString() != "01/01/1900")
                                            {
                                                if (dt.Rows[j][i].ToString().Length == DISTDATEFORMAT.Length)
                                                {
                                                    DateTime dateValue;
                                                    if (!DateTime.TryParseExact(dt.Rows[j][i].ToString(), DISTDATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                                                    {
                                                        txtToDt.WriteToLogFile("validate File ", "Invalid Date 5 in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                        blnValid = false;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    txtToDt.WriteToLogFile("validate File ", "Invalid Date 6, not in expected format " + DISTDATEFORMAT + " in " + filename + "  at column=" + dt.Columns[i].ColumnName + " : row= " + Convert.ToString(j + 1));
                                                    blnValid = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // dt is null after a non-Windows-1252 encoding or a null table from
                    // ReadCSVToTable. Both cases fail with a log message.
                    if (detected == "Windows-1252")
                    {
                        txtToDt.WriteToLogFile("validate File ", "Invalid file " + filename + " ");
                        blnValid = false;
                    }
                    else
                    {
                        txtToDt.WriteToLogFile("validate File ", "Invalid file " + filename + ", with Unicode characters and encoding = " + detected);
                        blnValid = false;
                    }
                }
            }
            catch (Exception excep)
            {
                txtToDt.WriteToLogFile("validateCLFileCSV Exception: ", excep.Message + System.Environment.NewLine);
                blnValid = false;
            }
            return blnValid;
        }

        /// <summary>
        /// Hands the file to validateOSFileCSV only when FILETYPE is CSV, compared without regard
        /// to case. Otherwise it returns true without checking anything.
        /// </summary>
        public bool validateOSFile(string folderpath, string customer, string filename, DataTable dtCommon, string strFileType)
        {
            bool blnValid = true;
            if (FILETYPE.ToUpper() == "CSV")
            {
                blnValid = validateOSFileCSV(folderpath, customer, filename, dtCommon, strFileType);
            }
            return blnValid;
        }
    }
}
