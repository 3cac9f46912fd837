using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Globalization;


namespace FileInspection
{
    /// <summary>
    /// Keeps state between calls on one instance: dtColumns is filled by the schema methods and
    /// read by the delimited readers, delimiter is set by the caller before reading, and the log
    /// fields are reused by every log write.
    /// </summary>
    class TextToDataTable
    {
        /// <summary>
        /// Fixed when the instance is built, from the date in yyyyMMdd form, so an instance kept
        /// alive past midnight keeps appending to the earlier day's file; the leading slash lets
        /// the name be appended straight to the Log folder path.
        /// </summary>
        readonly string logFile = "/InspectionLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
        /// <summary>
        /// Built the same way as logFile and used only by WriteToConsolidatedLogFile, so both daily
        /// files share the date of the instance's creation.
        /// </summary>
        readonly string logConsolidtaedFile = "/InspectionConsolidatedLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
        /// <summary>
        /// Carries no date, so one file collects app errors across days; it receives the failures
        /// of the other two log writers.
        /// </summary>
        readonly string strAppLogFile = "/AppErrorLog.txt";
       /// <summary>
       /// Static, so every instance shares this one slot; each log method assigns it, writes one
       /// line and closes it in its finally block before the next write reuses it.
       /// </summary>
       static FileStream writer;
        /// <summary>
        /// Wraps writer for a single log line; closing it in the finally block flushes the buffered
        /// text before the underlying FileStream is closed.
        /// </summary>
        StreamWriter streamWriter;

        public string strServerdateFormat = "";
        public string strDistDateFormat = "";
        /// <summary>
        /// Character expected around every field; the readers split on delimiter + "," + delimiter,
        /// so with a double quote the separator becomes the three characters quote, comma, quote.
        /// </summary>
        public string delimiter = "";

        /// <summary>
        /// Expected column names for delimited files, cleared and refilled by every delimited
        /// schema method except iniFileCreationSUCSV, so it holds only the last such call's names;
        /// the readers name columns from it by position and clone it for files without data rows.
        /// </summary>
        DataTable dtColumns = new DataTable();
        string workingDirectory = string.Empty;
        string logFilePath = string.Empty;
        /// <summary>
        /// Range parsed from a DATERANGE line by the last ReadCSVToTable call; that method clears
        /// both at its start so a file without such a line reports empty strings.
        /// </summary>
        public string strFileFromDate = "";
        public string strFileToDate = "";
        /// <summary>
        /// Static copies of the range, written only when a file produced no data rows, so they are
        /// shared by all instances and keep the last blank file's range until another blank file
        /// replaces it.
        /// </summary>
        static string _strFileFromDate = "";
        static string _strFileToDate = "";
        /// <summary>
        /// Read by ReadCSVToTable for "AD" rows: true joins the second and third fields with
        /// "&lt;!&gt;", false joins them with a space.
        /// </summary>
        public bool IsCustomerLinkWithoutLocation = false;
        #region "ValidateFileSchema"

        /// <summary>
        /// Reads fileName from dirName through the Jet text driver, picks a query from Selection,
        /// fills a table, then replaces apostrophes in key text columns. Branches are tested in
        /// order, so a Selection that starts with "AD" or contains "RETAILER" wins over every later
        /// test, and anything not caught by the earlier branches, such as IN, DN or OT, falls to
        /// the final transaction query.
        /// </summary>
        public DataTable returnTable(string dirName, string fileName, string distid, string Selection, string DISTDATEFORMAT)
        {
            DataTable dt = null;
            string s;
            DateTime date = new DateTime(1900, 01, 01);
            // Sentinel for missing expiry dates in the distributor's own format; with
            // DISTDATEFORMAT "dd/MM/yyyy" this gives "01/01/1900", which is spliced as literal
            // text into the final query.
            string strDate = date.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);
            try
            {

                // Data Source is a directory: Jet treats each file in it as a table named in FROM
                // and takes column names and widths from schema.ini in the same directory, which
                // is why a matching iniFileCreation call has to run first.
                using (OleDbConnection Econ = new OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0;" + "Data Source=" + dirName + ";" + "Extended Properties=\"Text;MaxScanRows=0;\""))
                {

                    Econ.Open();
                    // ltrim(rtrim()) strips the padding that fixed-width fields carry; the column
                    // names, including the spelling licncenumber, must match the ColN names in
                    // schema.ini exactly or the driver rejects the query.
                    if (Selection.StartsWith("AD") || (Selection.Contains("RETAILER"))) s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber, ltrim(rtrim(pincode)) as pincode, ltrim(rtrim(address)) as address  FROM [" + fileName + "]  ";
                    else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT"))) s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status FROM [" + fileName + "] ";
                    else if (Selection.StartsWith("SU"))
                        s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("BL"))
                         s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno,FORMAT(paymentdate,'dd/MM/yyyy') as paymentdate,paymentamount,bankname,discountamount FROM [" + fileName + "]  ";
                    else if(Selection.StartsWith("OS")) s = "SELECT ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("CL")) s = "SELECT ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT"))
                        s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '01/01/1900',  iif(expirydate='0         ', '01/01/1900', iif(expirydate='', '01/01/1900', iif(expirydate='  /  /    ', '01/01/1900', iif(expirydate='12:00:00 A', '01/01/1900', expirydate))))) as chalandate,packing,prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                    else
                        s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '" + strDate + "',  iif(expirydate='0         ', '" + strDate + "', iif(expirydate='', '" + strDate + "', iif(expirydate='  /  /    ', '" + strDate + "', iif(expirydate='12:00:00 A', '" + strDate + "', expirydate))))) as chalandate,packing,prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                  

                    // Fill creates the table's columns from the query aliases; the table is named
                    // "Customer" for every Selection.
                    using (var ad = new OleDbDataAdapter(s, Econ))
                    {
                        dt = new DataTable("Customer");
                        ad.Fill(dt);
                    }

                    Econ.Close();

                    // Each single quote in these columns becomes two backticks, so a value like
                    // O'Neil becomes O``Neil; the branch tests repeat the query's own tests, so
                    // the edited columns exist in the result.
                    if (Selection.StartsWith("AD") || (Selection.Contains("RETAILER")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                            dr["address"] = dr["address"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("IN") || (Selection.Contains("SALE")) || Selection.StartsWith("DN") || (Selection.Contains("PURCHASE")) || Selection.StartsWith("OT") || (Selection.Contains("ADJUSTMENT")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["vendorcode"] = dr["vendorcode"].ToString().Replace("'", "``");
                            dr["productcode"] = dr["productcode"].ToString().Replace("'", "``");
                            dr["Vouchernumber"] = dr["Vouchernumber"].ToString().Replace("'", "``");
                            dr["chalannumber"] = dr["chalannumber"].ToString().Replace("'", "``");
                        }
                    }

                    // Marks the edited rows Unchanged, so any later change tracking on the
                    // returned table starts from the cleaned values.
                    dt.AcceptChanges();

                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  returnTable exception ", ex.Message);
            }
            // After a logged failure dt is returned as it stood: null if the error came before the
            // table was created, otherwise whatever rows had been filled and edited.
            return dt;
        }

        /// <summary>
        /// Same flow as returnTable but opens the text file with CharacterSet=UNICODE; the BL query
        /// differs by formatting both dates with 'yyyy-mm-dd' and dropping rows with a null
        /// Vouchernumber.
        /// </summary>
        public DataTable returnTableUnicode(string dirName, string fileName, string distid, string Selection, string DISTDATEFORMAT)
        {
            DataTable dt = null;
            string s;
            DateTime date = new DateTime(1900, 01, 01);
            string strDate = date.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);
            try
            {

                // No MaxScanRows setting here, so the driver's default row scan decides column
                // types for columns schema.ini leaves open.
                using (OleDbConnection Econ = new OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0;" + "Data Source=" + dirName + ";" + "Extended Properties=\"Text;CharacterSet=UNICODE;\""))
                {

                    Econ.Open();
                    if (Selection.StartsWith("AD") || (Selection.Contains("RETAILER"))) s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber, ltrim(rtrim(pincode)) as pincode, ltrim(rtrim(address)) as address  FROM [" + fileName + "]  ";
                    else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT"))) s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(bpc)) as bpc,'1' as status FROM [" + fileName + "] ";
                    else if (Selection.StartsWith("SU"))
                        s = "SELECT ltrim(rtrim(code)) as code,ltrim(rtrim(name)) as name,ltrim(rtrim(licencetype)) as licencetype,ltrim(rtrim(licncenumber)) as licncenumber FROM [" + fileName + "] where code + name is not null ";
                    else if (Selection.StartsWith("BL"))
                        s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,FORMAT(Voucherdate,'yyyy-mm-dd') as Voucherdate,ltrim(rtrim(invoiceAmount)) as invoiceAmount,ltrim(rtrim(paymentmode)) as paymentmode,paymentrefno,FORMAT(paymentdate,'yyyy-mm-dd') as paymentdate,paymentamount,bankname,discountamount FROM [" + fileName + "] where vouchernumber is not null ";
                    else if (Selection.StartsWith("OS")) s = "SELECT ltrim(rtrim(code)) as code, Outstanding, OutstandingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("CL")) s = "SELECT ltrim(rtrim(code)) as code, ClosingStock, ClosingAsOnDate FROM [" + fileName + "] where code is not null ";
                    else if (Selection.StartsWith("RT"))
                        s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '01/01/1900',  iif(expirydate='0         ', '01/01/1900', iif(expirydate='', '01/01/1900', iif(expirydate='  /  /    ', '01/01/1900', iif(expirydate='12:00:00 A', '01/01/1900', expirydate))))) as chalandate,packing,prst,remarks,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";
                    else
                        s = "SELECT ltrim(rtrim(Vouchernumber)) as Vouchernumber,Voucherdate,ltrim(rtrim(vendorcode)) as vendorcode,ltrim(rtrim(productcode)) as productcode,salequantity,freequantity,chalannumber,iif(expirydate is null , '" + strDate + "',  iif(expirydate='0         ', '" + strDate + "', iif(expirydate='', '" + strDate + "', iif(expirydate='  /  /    ', '" + strDate + "', iif(expirydate='12:00:00 A','" + strDate + "', expirydate))))) as chalandate,packing,prst,format(expirydate,'dd/MM/yyyy') as expirydate,format(date(),'dd/MM/yyyy') as lasteditdate FROM [" + fileName + "]  ";



                    using (var ad = new OleDbDataAdapter(s, Econ))
                    {
                        dt = new DataTable("Customer");
                        ad.Fill(dt);
                    }

                    Econ.Close();

                    if (Selection.StartsWith("AD") || (Selection.Contains("RETAILER")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                            dr["address"] = dr["address"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["code"] = dr["code"].ToString().Replace("'", "``");
                            dr["name"] = dr["name"].ToString().Replace("'", "``");
                        }
                    }
                    else if (Selection.StartsWith("IN") || (Selection.Contains("SALE")) || Selection.StartsWith("DN") || (Selection.Contains("PURCHASE")) || Selection.StartsWith("OT") || (Selection.Contains("ADJUSTMENT")))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["vendorcode"] = dr["vendorcode"].ToString().Replace("'", "``");
                            dr["productcode"] = dr["productcode"].ToString().Replace("'", "``");
                            dr["Vouchernumber"] = dr["Vouchernumber"].ToString().Replace("'", "``");
                            dr["chalannumber"] = dr["chalannumber"].ToString().Replace("'", "``");
                        }
                    }

                    dt.AcceptChanges();

                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Writes the fixed-width product layout: code 0–9, name 10–109, bpc 110–112 and status
        /// 113–122, 123 characters per record. FileMode.Create truncates any existing schema.ini,
        /// so only this file's section remains; dtColumns is left untouched.
        /// </summary>
        public void iniFileCreationPR(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    // With ColNameHeader=False the first line is read as data and column names
                    // come only from the ColN entries below.
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=name Text Width 100");
                    sw.WriteLine("Col3=bpc Double Width 3");
                    sw.WriteLine("Col4=status Double Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// Delimited product layout with the same four names as iniFileCreationPR but no widths; it
        /// also reloads dtColumns with those names in Col1 to Col4 order for ReadCSVToTable.
        /// </summary>
        public void iniFileCreationPRCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    // Tells Jet which single character separates fields in this file.
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=name Text");
                    sw.WriteLine("Col3=bpc Double");
                    sw.WriteLine("Col4=status Double");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            // Clearing first keeps names from an earlier schema call from leaking into this
            // layout.
            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("name");
            dtColumns.Columns.Add("bpc");
            dtColumns.Columns.Add("status");

        }
        /// <summary>
        /// Fixed-width outstanding layout of 10 + 20 + 10 = 40 characters; the as-on date is Text,
        /// so the driver returns it as written and DateTimeFormat does not apply to it.
        /// </summary>
        public void iniFileCreationOS(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=outstanding Double Width 20");
                    sw.WriteLine("Col3=outstandingasondate Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// Fixed-width closing stock layout of 10 + 10 + 10 = 30 characters, with the as-on date
        /// kept as Text.
        /// </summary>
        public void iniFileCreationCL(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text Width 10");
                    sw.WriteLine("Col2=ClosingStock Double Width 10");
                    sw.WriteLine("Col3=ClosingAsOnDate Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Delimited closing layout with six fields in a different order from iniFileCreationCL:
        /// the as-on date comes second and three extra quantity columns follow ClosingStock; its
        /// DateTimeFormat is dd/MMM/yyyy, unlike every other layout here.
        /// </summary>
        public void iniFileCreationCLCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MMM/yyyy");
                    sw.WriteLine("Col1=Code Text");
                    sw.WriteLine("Col2=ClosingAsOnDate Text");
                    sw.WriteLine("Col3=ClosingStock Double");
                    sw.WriteLine("Col4=StockInTransit Double");
                    sw.WriteLine("Col5=TrucksWaiting Double");
                    sw.WriteLine("Col6=InterDepotTransfer Double");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            // The six names are stored in the same order as Col1 to Col6, since ReadCSVToTable
            // maps fields to names only by position.
            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Code");
            dtColumns.Columns.Add("ClosingAsOnDate");
            dtColumns.Columns.Add("ClosingStock");
            dtColumns.Columns.Add("StockInTransit");
            dtColumns.Columns.Add("TrucksWaiting");
            dtColumns.Columns.Add("InterDepotTransfer");


        }
        /// <summary>
        /// Delimited outstanding layout matching iniFileCreationOS without widths, and the three
        /// names loaded into dtColumns in the same order.
        /// </summary>
        public void iniFileCreationOSCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=code Text");
                    sw.WriteLine("Col2=outstanding Double");
                    sw.WriteLine("Col3=outstandingasondate Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("code");
            dtColumns.Columns.Add("outstanding");
            dtColumns.Columns.Add("outstandingasondate");
        }
        /// <summary>
        /// Fixed-width invoice layout: eight Text fields of width 10, packing of 3 and prst of 10,
        /// 93 characters per record; the quantities are Text here but Double in the delimited
        /// variant.
        /// </summary>
        public void iniFileCreationIN(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Text Width 10");
                    sw.WriteLine("Col6=freequantity Text Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 10");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// Delimited invoice layout with ten fields; quantities, packing and prst are declared
        /// Double for the driver.
        /// </summary>
        public void iniFileCreationINCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            // These names are what ReadCSVToTable's post-processing looks up, so salequantity,
            // freequantity, prst and expirydate must keep exactly this spelling.
            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");

        }
        /// <summary>
        /// Fixed-width RT layout: the invoice layout with Double quantities plus remarks of width
        /// 150, 243 characters per record, matching the RT query's remarks column.
        /// </summary>
        public void iniFileCreationRT(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Double Width 10");
                    sw.WriteLine("Col6=freequantity Double Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 10");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.WriteLine("col11=remarks Text width 150");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// Delimited RT layout with eleven fields, and the eleven names loaded into dtColumns in
        /// Col1 to Col11 order.
        /// </summary>
        public void iniFileCreationRTCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("col11=remarks Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("remarks");
        }
        /// <summary>
        /// Fixed-width bill layout: seven fields of width 10 plus bankname of 100 and
        /// discountamount of 10, 180 characters per record; paymentdate is DateTime, parsed with
        /// DateTimeFormat dd/MM/yyyy, which the BL queries then reformat.
        /// </summary>
        public void iniFileCreationBILL(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=invoiceAmount Text Width 10");
                    sw.WriteLine("Col4=paymentmode Text Width 10");
                    sw.WriteLine("Col5=paymentrefno Text Width 10");
                    sw.WriteLine("Col6=paymentdate DateTime Width 10");
                    sw.WriteLine("Col7=paymentamount Text Width 10");
                    sw.WriteLine("Col8=bankname Text Width 100");
                    sw.WriteLine("Col9=discountamount Text Width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Delimited bill layout where both Voucherdate and paymentdate are DateTime, so the driver
        /// parses each with dd/MM/yyyy; the nine names go into dtColumns in the same order.
        /// </summary>
        public void iniFileCreationBILLCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate DateTime");
                    sw.WriteLine("Col3=invoiceAmount Text");
                    sw.WriteLine("Col4=paymentmode Text");
                    sw.WriteLine("Col5=paymentrefno Text");
                    sw.WriteLine("Col6=paymentdate DateTime");
                    sw.WriteLine("Col7=paymentamount Text");
                    sw.WriteLine("Col8=bankname Text");
                    sw.WriteLine("Col9=discountamount Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("invoiceAmount");
            dtColumns.Columns.Add("paymentmode");
            dtColumns.Columns.Add("paymentrefno");
            dtColumns.Columns.Add("paymentdate");
            dtColumns.Columns.Add("paymentamount");
            dtColumns.Columns.Add("bankname");
            dtColumns.Columns.Add("discountamount");
        }
        /// <summary>
        /// Fixed-width DN layout equal to the invoice layout except chalannumber, which is 15 wide,
        /// giving 98 characters per record.
        /// </summary>
        public void iniFileCreationDN(string dirName, string filenm)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=FixedLength ");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text Width 10");
                    sw.WriteLine("Col2=Voucherdate Text Width 10");
                    sw.WriteLine("Col3=vendorcode Text Width 10");
                    sw.WriteLine("Col4=productcode Text Width 10");
                    sw.WriteLine("Col5=salequantity Text Width 10");
                    sw.WriteLine("Col6=freequantity Text Width 10");
                    sw.WriteLine("Col7=chalannumber Text Width 15");
                    sw.WriteLine("Col8=expirydate Text Width 10");
                    sw.WriteLine("Col9=packing Double Width 3");
                    sw.WriteLine("col10=prst Double width 10");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// Delimited DN layout identical to iniFileCreationINCSV in fields, types and dtColumns
        /// names.
        /// </summary>
        public void iniFileCreationDNCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");

        }
        /// <summary>
        /// Delimited DN layout extended with itemname and erpcode, twelve fields in all, with the
        /// same twelve names loaded into dtColumns.
        /// </summary>
        public void iniFileCreationCOMDNCSV(string dirName, string filenm, string delimiter)
        {
            using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("[" + filenm + "]");
                    sw.WriteLine("ColNameHeader=False");
                    sw.WriteLine("Format=Delimited(" + delimiter + ")");
                    sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                    sw.WriteLine("Col1=Vouchernumber Text");
                    sw.WriteLine("Col2=Voucherdate Text");
                    sw.WriteLine("Col3=vendorcode Text");
                    sw.WriteLine("Col4=productcode Text");
                    sw.WriteLine("Col5=salequantity Double");
                    sw.WriteLine("Col6=freequantity Double");
                    sw.WriteLine("Col7=chalannumber Text");
                    sw.WriteLine("Col8=expirydate Text");
                    sw.WriteLine("Col9=packing Double");
                    sw.WriteLine("col10=prst Double");
                    sw.WriteLine("Col11=itemname Text");
                    sw.WriteLine("col12=erpcode Text");
                    sw.Close();
                    sw.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }

            dtColumns.Columns.Clear();

            dtColumns.Columns.Add("Vouchernumber");
            dtColumns.Columns.Add("Voucherdate");
            dtColumns.Columns.Add("vendorcode");
            dtColumns.Columns.Add("productcode");
            dtColumns.Columns.Add("salequantity");
            dtColumns.Columns.Add("freequantity");
            dtColumns.Columns.Add("chalannumber");
            dtColumns.Columns.Add("expirydate");
            dtColumns.Columns.Add("packing");
            dtColumns.Columns.Add("prst");
            dtColumns.Columns.Add("itemname");
            dtColumns.Columns.Add("erpcode");

        }
        /// <summary>
        /// Fixed-width customer layout: 10 + 115 + 10 + 10 + 7 + 150 = 302 characters per record;
        /// unlike most schema methods, a failure here is written to the log instead of reaching the
        /// caller.
        /// </summary>
        public void iniFileCreationAD(string dirName, string filenm)
        {
            try
            {
                using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=FixedLength ");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text Width 10");
                        sw.WriteLine("Col2=name Text Width 115");
                        sw.WriteLine("Col3=licencetype Text Width 10");
                        sw.WriteLine("Col4=licncenumber Text Width 10");
                        sw.WriteLine("Col5=pincode Text Width 7");
                        sw.WriteLine("Col6=address Text Width 150");
                        sw.Close();
                        sw.Dispose();
                    }
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Delimited customer layout with seven fields including location, while dtColumns gets six
        /// names without location: ReadCSVToTable with Selection "AD" joins the second and third
        /// fields, so each seven-field row yields six values in this order.
        /// </summary>
        public void iniFileCreationADCSV(string dirName, string filenm, string delimiter)
        {
            try
            {
                using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=Delimited(" + delimiter + ")");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text");
                        sw.WriteLine("Col2=name Text");
                        sw.WriteLine("Col3=location Text");
                        sw.WriteLine("Col4=licencetype Text");
                        sw.WriteLine("Col5=licncenumber Text");
                        sw.WriteLine("Col6=pincode Text");
                        sw.WriteLine("Col7=address Text");
                        sw.Close();
                        sw.Dispose();
                    }
                    fs.Close();
                    fs.Dispose();
                }
                dtColumns.Columns.Clear();

                dtColumns.Columns.Add("code");
                dtColumns.Columns.Add("name");
                dtColumns.Columns.Add("licencetype");
                dtColumns.Columns.Add("licncenumber");
                dtColumns.Columns.Add("pincode");
                dtColumns.Columns.Add("address");
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Fixed-width SU layout of 10 + 40 + 10 + 10 = 70 characters; failures are logged, not
        /// thrown.
        /// </summary>
        public void iniFileCreationSU(string dirName, string filenm)
        {
            try
            {
                using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=FixedLength ");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text Width 10");
                        sw.WriteLine("Col2=name Text Width 40");
                        sw.WriteLine("Col3=licencetype Text Width 10");
                        sw.WriteLine("Col4=licncenumber Text Width 10");
                        sw.Close();
                        sw.Dispose();
                    }
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Delimited SU layout; it does not touch dtColumns, so a following ReadCSVToTable call
        /// uses whatever names the previous delimited schema method left there.
        /// </summary>
        public void iniFileCreationSUCSV(string dirName, string filenm, string delimiter)
        {
            try
            {
                using (FileStream fs = new FileStream(dirName + "/schema.ini", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("[" + filenm + "]");
                        sw.WriteLine("ColNameHeader=False");
                        sw.WriteLine("Format=Delimited(" + delimiter + ")");
                        sw.WriteLine("DateTimeFormat=dd/MM/yyyy");
                        sw.WriteLine("Col1=code Text");
                        sw.WriteLine("Col2=name Text");
                        sw.WriteLine("Col3=licencetype Text");
                        sw.WriteLine("Col4=licncenumber Text");
                        sw.Close();
                        sw.Dispose();
                    }
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("inside  iniFileCreationAD exception ", ex.Message);
            }
        }
        /// <summary>
        /// Appends "time : FunctionName ### message" to the daily inspection log in a Log folder
        /// beside the assembly, creating the folder and file when missing; a failed configuration
        /// or database read is logged to the app log and the line is still written, while a failed
        /// write goes to the app log.
        /// </summary>
        public void WriteToLogFile(string FunctionName, string message)
        {
            try
            {

                // Uses the assembly's directory, not the process working directory, so logs land
                // beside the executable however it was started.
                workingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                string strConn = "";
                string strEXEPath = "";
                // This inner try keeps a missing ConnectionString setting or an ODBC failure from
                // stopping the log line itself.
                try
                {
                    strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                    if (strConn != "")
                    {
                        using (OdbcConnection conn = new OdbcConnection(strConn))
                        {
                            conn.Open();

                            OdbcCommand objCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IFIToolEXEPath'", conn);
                            Object objRespnse = objCommand.ExecuteScalar();
                            if (objRespnse != null && objRespnse != DBNull.Value)
                            {
                                strEXEPath = objRespnse.ToString();
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteToAppLogFile("inside WriteToLogFile exception ", ex.Message);
                }
                    if (workingDirectory != "")
                    {
                        if (!Directory.Exists(workingDirectory + "/Log"))
                        {
                            System.IO.Directory.CreateDirectory(workingDirectory + "/Log");
                        }

                        // The file name already begins with a slash, giving paths like <assembly
                        // dir>/Log/InspectionLog_<yyyyMMdd>.txt.
                        if (!File.Exists(workingDirectory + "/Log" + logFile))
                        {
                            writer = File.Create(workingDirectory + "/Log" + logFile);
                        }
                        else
                        {
                            // Opening in Append mode with FileShare.ReadWrite adds to the end
                            // while still letting other handles read or write the file.
                            writer = File.Open(workingDirectory + "/Log" + logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        streamWriter = new StreamWriter(writer);
                        // DateTime.Now is formatted with the current culture, so the timestamp
                        // layout follows the machine's regional settings.
                        streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);
                    }
                    else
                    {
                        if (!Directory.Exists(workingDirectory + "/Log"))
                        {
                            System.IO.Directory.CreateDirectory(workingDirectory + "/Log");
                        }

                        if (!File.Exists(workingDirectory + "/Log" + logFile))
                        {
                            writer = File.Create(workingDirectory + "/Log" + logFile);
                        }
                        else
                        {
                            writer = File.Open(workingDirectory + "/Log" + logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        streamWriter = new StreamWriter(writer);
                        streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);

                    }

            }
            catch (Exception ex)
            {
                string s = ex.Message;
                WriteToAppLogFile("inside WriteToLogFile exception ", ex.Message);
            }
            finally
            {
                // Closing the StreamWriter first flushes its buffer into the FileStream before
                // that stream is closed.
                streamWriter.Close();
                writer.Close();
            }
        }
        /// <summary>
        /// Writes the same kind of line as WriteToLogFile to the daily consolidated log, after
        /// turning HTML line breaks in message into real newlines.
        /// </summary>
        public void WriteToConsolidatedLogFile(string FunctionName, string message) {
            try {
                // Collapses a doubled break to one, then turns each spaced break into a newline:
                // "a<br/>  <br/>b" becomes "a <br/> b" and then "a", newline, "b".
                message = message.Replace("<br/>  <br/>", " <br/> ");
                message = message.Replace(" <br/> ", Environment.NewLine);
                workingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                string strConn = "";
                string strEXEPath = "";
                // Unlike WriteToLogFile there is no inner try here: a missing setting makes
                // ToString throw on null, and that or any ODBC failure skips the write and goes to
                // the app log.
                strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                if (strConn != "") {
                    OdbcConnection conn = new OdbcConnection(strConn);
                    conn.Open();

                    OdbcCommand objCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IFIToolEXEPath'", conn);
                    Object objRespnse = objCommand.ExecuteScalar();
                    if (objRespnse != null && objRespnse != DBNull.Value) {
                        strEXEPath = objRespnse.ToString();
                    }
                    conn.Close();
                }
                // Path and append handling match WriteToLogFile; only the target file differs.
                if (workingDirectory != "") {
                    if (!Directory.Exists(workingDirectory + "/Log")) {
                        System.IO.Directory.CreateDirectory(workingDirectory + "/Log");
                    }

                    if (!File.Exists(workingDirectory + "/Log" + logConsolidtaedFile)) {
                        writer = File.Create(workingDirectory + "/Log" + logConsolidtaedFile);
                    } else {
                        writer = File.Open(workingDirectory + "/Log" + logConsolidtaedFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    streamWriter = new StreamWriter(writer);
                    streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);
                } else {
                    if (!Directory.Exists(workingDirectory + "/Log")) {
                        System.IO.Directory.CreateDirectory(workingDirectory + "/Log");
                    }

                    if (!File.Exists(workingDirectory + "/Log" + logConsolidtaedFile)) {
                        writer = File.Create(workingDirectory + "/Log" + logConsolidtaedFile);
                    } else {
                        writer = File.Open(workingDirectory + "/Log" + logConsolidtaedFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    streamWriter = new StreamWriter(writer);
                    streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);

                }

            } catch (Exception ex) {
                string s = ex.Message;
                WriteToAppLogFile("inside WriteToLogFile exception ", ex.Message);
            } finally {
                streamWriter.Close();
                writer.Close();
            }
        }
        /// <summary>
        /// Last-resort logger for the other two writers: it appends to AppErrorLog.txt and discards
        /// any exception of its own, so a failure here leaves no record anywhere.
        /// </summary>
        public void WriteToAppLogFile(string FunctionName, string message)
        {
            try
            {
                workingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

               
                    if (!Directory.Exists(workingDirectory + "/Log"))
                    {
                        System.IO.Directory.CreateDirectory(workingDirectory + "/Log");
                    }

                    if (!File.Exists(workingDirectory + "/Log" + strAppLogFile))
                    {
                        writer = File.Create(workingDirectory + "/Log" + strAppLogFile);
                    }
                    else
                    {
                        writer = File.Open(workingDirectory + "/Log" + strAppLogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    streamWriter = new StreamWriter(writer);
                    streamWriter.WriteLine(DateTime.Now + " : " + FunctionName + " ### " + message);
                

            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
            finally
            {
                streamWriter.Close();
                writer.Close();
            }
        }


        /// <summary>
        /// Encrypts the DistSettings root of DistSettings.xml, loaded relative to the process
        /// working directory, with the supplied triple-DES key and saves the result as encxml.xml,
        /// leaving the source file unchanged. DecryptXML needs the same key. Only
        /// CryptographicException is caught, so a missing or malformed file throws to the caller.
        /// </summary>
        public void EncryptXML(TripleDES tdes)
        {

            try
            {

                // Open the XML file.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("./DistSettings.xml");

                // Create a new EncryptedXml object.
                EncryptedXml exml = new EncryptedXml(xmlDoc);

                // Encrypt the contents of the DistSettings element.
                byte[] encryptedElement = exml.EncryptData(xmlDoc.SelectSingleNode("/DistSettings") as XmlElement, tdes, true);

                // Construct an EncryptedData object and populate
                // it with the desired encryption information.
                EncryptedData edElement = new EncryptedData();
                // Records the triple-DES CBC algorithm identifier of the XML Encryption standard
                // in the output, so a reader of encxml.xml knows which algorithm to use with the
                // key.
                edElement.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#tripledes-cbc");

                // Marks the payload as element-type encrypted data in the EncryptedData element's
                // Type attribute.
                edElement.Type = EncryptedXml.XmlEncElementUrl;
                edElement.CipherData = new CipherData();
                edElement.CipherData.CipherValue = encryptedElement;

                // Replace the element from the original XmlDocument
                // object with the EncryptedData element.
                EncryptedXml.ReplaceElement(xmlDoc.SelectSingleNode("/DistSettings") as XmlElement, edElement, false);

                // Written to the working directory, which is exactly where DecryptXML loads it
                // from.
                xmlDoc.Save("./encxml.xml");

            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
            }

        }
        /// <summary>
        /// Reverses EncryptXML: loads encxml.xml from the working directory, decrypts the first
        /// EncryptedData element with the supplied key, puts the plaintext back in its place and
        /// saves decxml.xml; a wrong key normally surfaces as a CryptographicException, which is
        /// printed to the console.
        /// </summary>
        public void DecryptXML(TripleDES tdes)
        {

            try
            {

                // Create a new XmlDocument object.
                XmlDocument xmlDoc = new XmlDocument();

                // Load the XmlDocument with the XML.
                xmlDoc.Load("./encxml.xml");

                // Find the EncryptedData element in the XmlDocument.
                XmlElement encryptedElement = xmlDoc.GetElementsByTagName("EncryptedData")[0] as XmlElement;

                // hydrate and instance of EncryptedData using the encrypted element
                EncryptedData eData = new EncryptedData();
                // If the file has no EncryptedData element the lookup yields null and LoadXml
                // throws an exception that is not a CryptographicException, so it reaches the
                // caller.
                eData.LoadXml(encryptedElement);

                // Create a new EncryptedXml object.
                EncryptedXml exml = new EncryptedXml();

                // Decrypt the element using the symmetric key.
                byte[] rgbOutput = exml.DecryptData(eData, tdes);

                // Replace the encryptedData element with the plaintext XML
                exml.ReplaceData(encryptedElement, rgbOutput);

                // Saved under a separate name, so encxml.xml is left encrypted.
                xmlDoc.Save("./decxml.xml");
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
            }

        }

        /// <summary>
        /// Reads a quoted delimited file line by line into a table whose column names come from
        /// dtColumns, so a delimited schema method must run first. Lines that start and end with a
        /// double quote are data rows; a DATERANGE line supplies the file's range; any other line
        /// is logged and skipped. Afterwards transaction selections get numeric formatting and
        /// expiry placeholders replaced, and product selections get status "1". Returns null only
        /// when the file cannot be opened or read.
        /// </summary>
        public DataTable ReadCSVToTable(string path, string fileName, string Selection, string DISTDATEFORMAT)
        {
            DataTable dt = null;

            try
            {
                 // Cleared so that a file without a DATERANGE line does not report the previous
                 // file's range.
                 strFileFromDate = "";
                 strFileToDate = "";

                string line = string.Empty;
                DateTime date = new DateTime(1900, 01, 01);
                // With DISTDATEFORMAT "dd/MM/yyyy" the sentinel is "01/01/1900"; it replaces
                // placeholder expiry values below.
                string strDate = date.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);

                if (delimiter == "\"") delimiter = "\"";
                DataTable table = new DataTable();

                string inputLine = null;
                string strLine;
                int iRows = 0;
                int iIs = 0;

                try
                {


                    // File.OpenText reads the file as UTF-8; failing to open it is caught below
                    // and returns null.
                    using (StreamReader input = System.IO.File.OpenText(path + @"/" + fileName))
                    {
                        while ((inputLine = input.ReadLine()) != null)
                        {
                            try
                            {
                                // On an empty line Substring throws here, so the line goes to the
                                // per-line catch, is logged and skipped.
                                string subTopic = inputLine.Substring((inputLine.Length - 1), 1);

                                // The quote test runs on the untrimmed line, so a data line with
                                // trailing spaces falls to the else branch and, lacking DATERANGE,
                                // is logged as an error line.
                                if (inputLine.Substring(0, 1) == "\"" && !inputLine.Contains("DATERANGE") && inputLine.Substring((inputLine.Length - 1), 1) == "\"")
                                {
                                    iRows++;
                                    strLine = "";

                                    // Surrounding whitespace is removed before the outer quotes
                                    // are stripped.
                                    inputLine = inputLine.Trim();

                                    // Drops the first and last character, the outer quotes:
                                    // "C1","Shop" becomes C1","Shop, which splits cleanly on the
                                    // quote-comma-quote separator.
                                    inputLine = inputLine.Substring(1, inputLine.Length - 2);
                                    // Each single quote becomes one backtick here, whereas the
                                    // driver path in returnTable uses two.
                                    inputLine = inputLine.Replace("'", "`");
                                    // Exact match on "AD" only; unlike the prefix and contains
                                    // tests elsewhere, other customer codes skip the field merge.
                                    if (Selection == "AD")
                                    {
                                        // For a seven-field row C1, Shop, Town, L, 123, 560001,
                                        // Main St the loop keeps field 0, joins fields 1 and 2
                                        // into "Shop Town" (or "Shop<!>Town"), then copies fields
                                        // 3 to 6, rebuilding six fields each followed by the
                                        // separator.
                                        string[] fieldss = inputLine.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);
                                        for (int i = 0; i < fieldss.Length; )
                                        {
                                            if (i == 1)
                                            {
                                                // Reads fieldss[i + 1], so a row with only two
                                                // fields throws here and is logged and skipped.
                                                if (IsCustomerLinkWithoutLocation) 
                                                    strLine = strLine + fieldss[i] + "<!>" + fieldss[i + 1] + delimiter + "," + delimiter;
                                                else
                                                    strLine = strLine + fieldss[i] + " " + fieldss[i + 1] + delimiter + "," + delimiter;
                                                // Advances past both merged fields so the third
                                                // field is not copied again.
                                                i++;
                                                i++;
                                            }
                                            else
                                            {
                                                strLine = strLine + fieldss[i] + delimiter + "," + delimiter;
                                                i++;
                                            }
                                        }
                                        // Removes the trailing separator, three characters long
                                        // when delimiter is one character, leaving six fields for
                                        // the split below.
                                        inputLine = strLine.Substring(0,strLine.Length-3);
                                    }
                                    // Splitting leaves no field empty-collapsed, so an empty value
                                    // between separators stays as an empty string in its column.
                                    string[] fields = inputLine.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);


                                    if (fields.Length != 0)
                                    {                                       
                                        // Columns are created once, from the first accepted row,
                                        // which fixes the column count for the whole file.
                                        if (iIs == 0)
                                        {
                                            foreach (string t in fields)
                                            {
                                                // Names are taken from dtColumns by position, so the
                                                // first row may not have more fields than dtColumns
                                                // has names; if it does, this line throws and the
                                                // row is logged.
                                                table.Columns.Add(dtColumns.Columns[iIs].ColumnName.ToString());
                                                iIs++;
                                            }
                                        }
                                        DataRow dataRow = table.NewRow();
                                        // Setting ItemArray with more values than columns throws,
                                        // so a later row with extra fields is logged and skipped;
                                        // a row with fewer fields leaves the rest of its columns
                                        // empty.
                                        dataRow.ItemArray = fields;
                                        table.Rows.Add(dataRow);
                                    }
                                }
                                else
                                {
                                    // A line that is neither a quoted data row nor a DATERANGE
                                    // line is rejected through the per-line catch so it gets
                                    // logged.
                                    if (!inputLine.Contains("DATERANGE"))
                                        throw new Exception();
                                    // Takes everything after the first comma; for
                                    // DATERANGE,"F1","T2345678901" this is "F1","T2345678901".
                                    string strData = inputLine.Substring(inputLine.IndexOf(",") + 1);
                                    // Skips the opening quote and stops before the closing quote
                                    // ahead of the next comma: in the example above, index of the
                                    // comma is 4, so Substring(1, 2) gives F1.
                                    strFileFromDate = strData.Substring(1, strData.IndexOf(",") - 2);
                                    // Takes eleven characters starting two past the comma,
                                    // skipping the opening quote: in the example, Substring(6, 11)
                                    // gives T2345678901; a shorter value throws and the line is
                                    // logged.
                                    strFileToDate = strData.Substring(strData.IndexOf(",") + 2, 11);
                                }
                            }
                            catch (Exception)
                            {
                                // Logs the offending line's text and carries on with the next
                                // line, so one bad line never drops the whole file.
                                WriteToLogFile("Error in file ", Selection + " at Line " + inputLine);
                            }
                        } // end of while loop

                        // No data rows at all: the result becomes an empty copy of the expected
                        // columns, and the range is also kept in the static fields for the
                        // GetBlankFile methods.
                        if (iRows == 0)
                        {
                            table = dtColumns.Clone();

                            _strFileFromDate = strFileFromDate;
                            _strFileToDate = strFileToDate;
                        }

                    }
                }
                catch (Exception e)
                {
                    WriteToLogFile("Error ReadCSVToTable : " + Selection, e.Message);
                    return null;
                }

                int iIndex = 0;
                try
                {
                    // Transaction selections by prefix or keyword get numeric and expiry clean-up;
                    // other selections except products are returned as read.
                    if (Selection.StartsWith("IN") || (Selection.Contains("SALE")) || Selection.StartsWith("DN") || (Selection.Contains("PURCHASE")) || Selection.StartsWith("OT") || (Selection.Contains("ADJUSTMENT")))
                    {
                        // Runs only when the file's column count equals the expected count, as for
                        // a blank file's clone, so a file whose first row had a different width is
                        // returned without this clean-up.
                        if (table.Columns.Count == dtColumns.Columns.Count)
                        {
                            
                            for (int i = 0; i < table.Rows.Count; i++)
                            {
                                
                                // Kept outside the loop so the catch below can report which row
                                // failed.
                                iIndex = i;
                                
                                if (table.Rows[i]["salequantity"].ToString() != "")
                                    table.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["salequantity"].ToString()));

                                if (table.Rows[i]["freequantity"].ToString() != "")
                                    table.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["freequantity"].ToString()));

                                // prst gets two decimals instead of four: "12.5" becomes "12.50".
                                if (table.Rows[i]["prst"].ToString() != "")
                                    table.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(table.Rows[i]["prst"].ToString()));

                                // Blank or zero-like expiry values, including a bare midnight time
                                // and empty date masks, are matched exactly and replaced by the
                                // sentinel; any other text is kept as written.
                                string str = table.Rows[i]["expirydate"].ToString();
                                switch (str)
                                {
                                    case null:
                                    case "":
                                    case "0":
                                    case "0         ":
                                    case "12:00:00 A":
                                    case "12:00:00 AM":
                                    case "00:00:00":
                                    case "  /  /    ":
                                    case "/  /":
                                    case "-  -":
                                        table.Rows[i]["expirydate"] = strDate;
                                        break;
                                }
                            }

                        }

                    }

                    else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT")))
                    {
                        // Every product row gets status "1" whatever the file held in that column.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i]["status"] = "1";
                        }
                    }
                }
                catch (Exception e)
                {
                    // A value that fails to parse stops the clean-up at row iIndex; the failure is
                    // logged with that row number and later rows keep their raw text.
                    WriteToLogFile("Error ReadCSVToTable : " + Selection + ", at line=" + iIndex.ToString(), e.Message);
                    dt = null;
                }

                // Marks all rows Unchanged, so the returned table shows no pending edits from the
                // clean-up.
                table.AcceptChanges();

                dt = table;


            }
            catch (Exception ex)
            {
                WriteToLogFile("Error ReadCSVToTable : " + Selection, ex.Message);
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Simpler variant of ReadCSVToTable: every line of at least two characters after trimming
        /// is taken as a data row with its first and last characters stripped. It has no DATERANGE
        /// handling, no AD field merge and no column-count check before clean-up, and its expiry
        /// switch omits the "00:00:00" and "-  -" forms. A parse failure during clean-up reaches
        /// the outer catch and returns null.
        /// </summary>
        public DataTable ReadCSVToTableUNICODE(string path, string fileName, string Selection, string DISTDATEFORMAT)
        {
            DataTable dt = null;

            try
            {
                string line = string.Empty;
                DateTime date = new DateTime(1900, 01, 01);
                string strDate = date.ToString(DISTDATEFORMAT, CultureInfo.InvariantCulture);

                if (delimiter == "\"") delimiter = "\"";

                DataTable table = new DataTable();

                string inputLine = null;

                int IS = 0;
                try
                {
                    using (StreamReader input = System.IO.File.OpenText(path + @"/" + fileName))
                    {
                        while ((inputLine = input.ReadLine()) != null)
                        {
                            // Trimming happens before the length test, so whitespace-only lines
                            // are skipped.
                            inputLine = inputLine.Trim();
                            if (inputLine.Length < 2)
                                continue;
                            // Strips the outer characters whether or not they are quotes; a line
                            // that is not quoted loses real data here.
                            inputLine = inputLine.Substring(1, inputLine.Length - 2);
                            inputLine = inputLine.Replace("'", "`");
                            string[] fields = inputLine.Split(new string[] { delimiter + "," + delimiter }, StringSplitOptions.None);


                            if (fields.Length != 0)
                            {
                                // Column names come from dtColumns by position, as in
                                // ReadCSVToTable, so the first row fixes the column count.
                                if (IS == 0)
                                {
                                    foreach (string t in fields)
                                    {
                                        table.Columns.Add(dtColumns.Columns[IS].ColumnName.ToString());
                                        IS++;
                                    }
                                }
                                DataRow dataRow = table.NewRow();
                                dataRow.ItemArray = fields;
                                table.Rows.Add(dataRow);
                            }


                        }  // end of while loop

                    }
                }
                catch (Exception e)
                {
                    WriteToLogFile("Error ReadCSVToTable 1 " + Selection + " : ", e.Message);
                    return null;
                }

                // Unlike ReadCSVToTable there is no inner try, so one unparsable quantity or prst
                // value discards the whole table and the method returns null.
                if (Selection.StartsWith("IN") || (Selection.Contains("SALE")) || Selection.StartsWith("DN") || (Selection.Contains("PURCHASE")) || Selection.StartsWith("OT") || (Selection.Contains("ADJUSTMENT")))
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        if (table.Rows[i]["salequantity"].ToString() != "")
                            table.Rows[i]["salequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["salequantity"].ToString()));

                        if (table.Rows[i]["freequantity"].ToString() != "")
                            table.Rows[i]["freequantity"] = string.Format("{0:0.0000}", Convert.ToDouble(table.Rows[i]["freequantity"].ToString()));

                        if (table.Rows[i]["prst"].ToString() != "")
                            table.Rows[i]["prst"] = string.Format("{0:0.00}", Convert.ToDouble(table.Rows[i]["prst"].ToString()));

                        string str = table.Rows[i]["expirydate"].ToString();
                        // The same sentinel replacement as ReadCSVToTable, for a shorter list of
                        // placeholder forms.
                        switch (str)
                        {
                            case null:
                            case "":
                            case "0":
                            case "0         ":
                            case "12:00:00 A":
                            case "12:00:00 AM":
                            case "  /  /    ":
                            case "/  /":
                                table.Rows[i]["expirydate"] = strDate;
                                break;
                        }
                    }

                }
                else if (Selection.StartsWith("PR") || (Selection.Contains("PRODUCT")))
                {
                    // Every product row gets status "1".
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        table.Rows[i]["status"] = "1";
                    }
                }

                table.AcceptChanges();

                dt = table;


            }
            catch (Exception ex)
            {
                // Any failure outside file reading is logged and yields null rather than a partly
                // cleaned table.
                WriteToLogFile("Error ReadCSVToTable 2 " + Selection + " : ", ex.Message);
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the range start kept from the most recent file that had no data rows, by any
        /// instance, or an empty string if none has been read.
        /// </summary>
        public string GetBlankFileFromDate()
        {
            return _strFileFromDate;
        }
        /// <summary>
        /// Range end counterpart of GetBlankFileFromDate, set at the same moment from the same
        /// DATERANGE line.
        /// </summary>
        public string GetBlankFileToDate()
        {
            return _strFileToDate;
        }
        #endregion
    }
}
