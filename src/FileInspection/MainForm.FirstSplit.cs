/*
 * Builds dated export files from the database for each active distributor and archives the whole
 * source files that were picked up from an input folder. The export method first reads a settings
 * XML into the form's shared tables and fields. It then walks the distributor file-type rows one
 * by one. For sales, purchase and other-transaction rows it queries one financial year, writes one
 * separator-delimited file per day, and renames each file with an MD5 of its content. For retailer
 * and product rows it validates the existing whole file, optionally splits it by day, and moves it
 * to the archive folder. A second method looks for another running copy of this executable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Diagnostics;
using FileInspectionLibrary;
using System.Data;
namespace FileInspection
{
    public partial class MainForm : Form                        
    {
        /// <summary>
        /// Runs the whole one-year export in a single pass and depends on form state set up
        /// elsewhere: txtToDt for logging, conn and conn1, dsXML, strCommonDateFormat, getMd5Hash,
        /// EachDay and the AD/PR helpers. Any exception is logged by message only and ends the run
        /// at that point, so distributors not yet reached are left unprocessed.
        /// </summary>
        private void splitFileDaywiseFromDBaseFirstTime()
        {
            string strSQLQuery;
            try
            {               

                txtToDt.WriteToLogFile("splitFileDaywiseFromDBaseFirstTime ", "Create daywise files from database Started");

                // An empty IFIToolEXEPath falls back to settingsFilePath; otherwise the file name
                // is built from the client alias, such as "<alias>_Settings.xml" inside that
                // folder.
                if (IFIToolEXEPath != "")
                    dsXML.ReadXml(IFIToolEXEPath + "/" + ClientAlias + "_Settings.xml");
                else
                    dsXML.ReadXml(settingsFilePath);
               
                

                // Each named table of the settings XML describes one output layout. In the daily
                // writers below, only its row count is used, as the number of columns to emit per
                // line.
                dtXML = dsXML.Tables["Settings"];

                dtXMLRetailer = dsXML.Tables["RETAILER"];
                dtXMLProduct = dsXML.Tables["PRODUCT"];
                dtXMLPurchase = dsXML.Tables["PURCHASE"];
                dtXMLSales = dsXML.Tables["SALES"];
                dtXMLOtherTrans = dsXML.Tables["OTHERTRANS"];
                dtXMLOutstanding = dsXML.Tables["OUTSTANDING"];
                dtXMLBill = dsXML.Tables["BILL"];
                dtXMLClosingStock = dsXML.Tables["CLOSINGSTOCK"];
                dtXMLReturn = dsXML.Tables["RETURNS"];
                dtXMLCompanyPurchase = dsXML.Tables["COMPANYPURCHASE"];

                // Only the first row of the Settings table is read, so that table must contain at
                // least one row with all of these columns or the run stops in the catch block.
                IMPORTAT = dtXML.Rows[0]["IMPORTAT"].ToString();
                txtToDt.WriteToLogFile("IMPORTAT =  ", IMPORTAT);
                FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();
                VERIFIEDFOLDERPATH= dtXML.Rows[0]["VERIFIEDFOLDERPATH"].ToString();
                FOLDERPATH = dtXML.Rows[0]["FOLDERPATH"].ToString();
                YEAREXTENSION = dtXML.Rows[0]["YEAREXTENSION"].ToString();
                SPLITFILEPERIOD = dtXML.Rows[0]["SPLITFILEPERIOD"].ToString();
                COLUMNSEPARATOR = dtXML.Rows[0]["COLUMNSEPARATOR"].ToString();
                FIELDSEPARATOR = dtXML.Rows[0]["FIELDSEPARATOR"].ToString();
                
                WHOLEFILEFOLDERPATH= dtXML.Rows[0]["WHOLEFILEFOLDERPATH"].ToString();


                DateTime MainMonthIndex;
                MainMonthIndex = new DateTime();
                // FINYEARMONTH is parsed with the current culture and marks the first day of the
                // exported year.
                MainMonthIndex = DateTime.Parse(FINYEARMONTH);

                DateTime ToDateTime;
                ToDateTime = new DateTime();
                // The window covers twelve months, inclusive of both ends. For example, a start of
                // 1 April gives an end of 31 March in the following year.
                ToDateTime = MainMonthIndex.AddMonths(12).AddDays(-1); ; //For yearwise

                // di points at the input folder that holds whole files; those files are archived
                // after each block.
                di = new DirectoryInfo(FOLDERPATH);

                FileStream fs;

                // These accumulators are shared by every block and every day, so each must be
                // reset after use or text would leak into the next file.
                String toWrite = "", checkSumValue="", compareToWriteContent="";
                String filePrefix = "";
                string FileCreationSeq = "", competitionQuery = "";

                if (conn.State == ConnectionState.Closed)
                    conn.Open();

                //To get the companyalias
                OdbcCommand cmdCompanyAlias = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                // ExecuteScalar returns null when no SETTINGS row matches and DBNull when the
                // column is NULL. In both cases COMPANYALIAS keeps whatever value it already held.
                object objCompanyAlias = cmdCompanyAlias.ExecuteScalar();
                if (objCompanyAlias != null)
                {
                   if (objCompanyAlias != DBNull.Value) { COMPANYALIAS = objCompanyAlias.ToString(); }
                }

                string FileCreationSeq2 = "";
 
                // Lists each active distributor's configured file types, ordered by distributor
                // and then FileSequence. One reader row therefore drives one pass through the
                // blocks below.
                OdbcCommand cmd = new OdbcCommand("select PDistributor.DistributorId as DistributorId,FileSequence,UPCFromTextFile,UnitFromVolume,ERPCODE,NamingConvension, a.controlid as FileType, b.ControlId as FileExtension, DateFormat from DistributorFileTypeSettings,PDistributor, FileTypemaster a, FileTypeMaster b where PDistributor.DistributorId=DistributorFileTypeSettings.Distributorid and a.id=DistributorFileTypeSettings.filetype and b.id=DistributorFileTypeSettings.FileExtension and pdistributor.IsActive=1  order by pdistributor.DISTRIBUTORid,FileSequence"
                    , conn);
                OdbcDataReader dtrFiletypeMaster = cmd.ExecuteReader();

                
                // The blocks inside are independent if statements, so a single FileSequence value
                // can enter more than one of them.
                while (dtrFiletypeMaster.Read())
                {

                    

                    // FILETYPE and FILEEXTENSION are uppercased so the "CSV" tests and the
                    // generated extensions are consistent. DISTDATEFORMAT is stored for other code
                    // and is not used here.
                    FILETYPE = dtrFiletypeMaster["FileType"].ToString().ToUpper();
                    FILEEXTENSION = dtrFiletypeMaster["FileExtension"].ToString().ToUpper();
                    DISTDATEFORMAT = dtrFiletypeMaster["DateFormat"].ToString();
                    DirectoryInfo di1 = new DirectoryInfo(VERIFIEDFOLDERPATH);

                    // DIST_ID stays a string for the query parameter. File names use
                    // int.Parse(DIST_ID), which drops leading zeros, so "007" becomes "7".
                    DIST_ID = dtrFiletypeMaster["DistributorId"].ToString();

                    // The sales block writes files prefixed "IN" from the sales table.
                    if (dtrFiletypeMaster["FileSequence"].ToString().Contains("IN") || dtrFiletypeMaster["FileSequence"].ToString().Contains("SALE"))
                    {
                        filePrefix = "IN";

                        txtToDt.WriteToLogFile("Files Creation Started " + dtrFiletypeMaster["ERPCODE"].ToString(),
                       filePrefix);

                        // The converted quantity is chosen in this order. If UPCFromTextFile is 1,
                        // it is quantity times the row's txtBPC divided by bpc. Otherwise, if the
                        // distributor's UNITFROMVOLUME is 1, it is quantity times item volume.
                        // Otherwise, if QuantityInCase is 1, it is txtBPC/bpc again. Otherwise, if
                        // the item link's UNITFROMVOLUME is 1, it is quantity times volume. If
                        // none apply, the raw quantity is used. For example, 24 units with txtBPC
                        // 12 and bpc 24 give 12.
                        strSQLQuery = "case when UPCFromTextFile = 1 then (SaleQuantity*sales.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then SaleQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (SaleQuantity*sales.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then SaleQuantity*PItem.Volume " +
                                       " else SaleQuantity end " +
                                       "	 end " +
                                       " end " ;

                        // The same conversion chain is applied to FreeQuantity, so paid and free
                        // quantities always use the same unit.
                        FileCreationSeq2 = "case when UPCFromTextFile = 1 then (FreeQuantity*sales.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then FreeQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (FreeQuantity*sales.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then FreeQuantity*PItem.Volume " +
                                       " else FreeQuantity end " +
                                       "	 end " +
                                       " end " ;


                        // A second connection is used because conn is still busy streaming
                        // dtrFiletypeMaster.
                        if (conn1.State == ConnectionState.Closed)
                            conn1.Open();


                        if (FILETYPE == "CSV")
                        {

                            // Selects ten columns whose order fixes the file layout: voucher,
                            // voucher date, customer, item, quantity, free quantity, challan
                            // number, challan date, packing and price. Single quotes in text
                            // fields become double backticks. CONVERT style 106 gives "dd mon
                            // yyyy", and replacing spaces with slashes turns it into, for example,
                            // "05/Apr/2023". Converted quantities are cast to numeric(18,4), so 12
                            // becomes "12.0000".
                            FileCreationSeq = "SELECT distinct replace(Vouchernumber,'''','``') as Vouchernumber,REPLACE(CONVERT(CHAR(15), voucherdate, 106),' ','/') as voucherdate,replace(customercode,'''','``') as vendorcode,replace(itemcode,'''','``') as productcode,cast(cast(" + strSQLQuery + " as numeric(18,4)) as varchar) as salequantity,cast(cast(" + FileCreationSeq2 + " as numeric(18,4)) as varchar) as freequantity,replace(chalannumber,'''','``') as chalannumber,REPLACE(CONVERT(CHAR(15), chalandate, 106),' ','/') as chalandate,cast(txtBPC as varchar) as packing,cast(PriceToStockiest as numeric(18,2)) as prst FROM sales, pitem,itemlink, Pdistributor where voucherdate>='" + MainMonthIndex.ToString("dd/MMM/yyyy") + "' and  voucherdate<='" + ToDateTime.ToString("dd/MMM/yyyy") + "' and sales.Distributorid=? and pitem.ItemId=itemlink.TargetId  and SALES.ItemId=itemlink.TargetId and sales.DistributorId=itemlink.distributorid and sales.ItemId= pitem.ItemId and sales.ItemCode=itemlink.Code and PDistributor.DistributorId=sales.DistributorId and itemlink.DistributorId=PDistributor.DistributorId  and itemlink.Status = '1'  ";

                            // The competition half is derived by lowercasing the whole query and
                            // renaming the tables. Every occurrence of "sales" and "pitem" is
                            // replaced, including column prefixes such as sales.txtBPC.
                            competitionQuery = FileCreationSeq.ToLower().Replace("sales", "CompetitionSales").Replace("pitem", "PItemCompetition");
                            // Because of the UNION, the final ORDER BY and the DISTINCT
                            // de-duplication both apply across the own and competition rows
                            // together.
                            FileCreationSeq = FileCreationSeq + " union " + competitionQuery + " order by voucherdate, vouchernumber, vendorcode, productcode, SaleQuantity ";

                        }


                        OdbcDataAdapter MyCommand = new OdbcDataAdapter(FileCreationSeq, conn1);

                        // A CommandTimeout of 0 lets the query run without a time limit, since a
                        // full year can be large.
                        MyCommand.SelectCommand.CommandTimeout = 0;
                        // ODBC binds the "?" markers by position, not by name. This value fills
                        // the marker in the first half of the union, and the next one fills the
                        // marker in the competition half.
                        MyCommand.SelectCommand.Parameters.AddWithValue("@DistributorId", DIST_ID);
                        MyCommand.SelectCommand.Parameters.AddWithValue("@CompetitionDistributorId", DIST_ID);

                        DataTable dtCustomer = new System.Data.DataTable("Customer");

                        // Outside CSV mode the table stays empty. The loop below is also guarded
                        // by CSV, so no daily files are written.
                        if (FILETYPE == "CSV")
                            MyCommand.Fill(dtCustomer);

                        if (dtrFiletypeMaster["FileType"].ToString().ToUpper() == "CSV")
                        {
                            // Every day in the window gets a file, even when no rows match it; a
                            // day with no rows produces a file with no lines.
                            foreach (DateTime day in EachDay(MainMonthIndex, ToDateTime))
                            {

                                // The wildcard matches a previous output for this day that already
                                // carries a checksum suffix, for example "IN_7_20230405_*.CSV".
                                string strFileName = filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION;
                                FileInfo[] fInfo = di1.GetFiles(strFileName);
                                
                                // Only the first earlier match is deleted before the file is
                                // recreated under the plain name, which is later renamed with the
                                // new checksum.
                                if (fInfo.Length == 0)
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                else
                                {
                                    File.Delete(VERIFIEDFOLDERPATH + "/" + fInfo[0].Name);
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                }

                                streamWriter = new StreamWriter(fs);

                                // Filters in memory by the text voucherdate. strCommonDateFormat
                                // must yield the same text as the query's date column, such as
                                // "05/Apr/2023", or no rows match.
                                DataRow[] drCust = dtCustomer.Select(" voucherdate = '" + day.Date.ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC,vendorcode ASC,productcode ASC,salequantity ASC");

                                

                                foreach (DataRow dr in drCust)
                                {
                                    // The settings table must have between one and ten rows. With
                                    // more, dr[i] goes past the selected columns; with none, the
                                    // Substring below receives a negative length.
                                    for (int i = 0; i < dtXMLSales.Rows.Count; i++)
                                    {
                                        // Each value is wrapped in COLUMNSEPARATOR and followed by
                                        // FIELDSEPARATOR. For example, with a double quote and a
                                        // comma, A and B give "A","B", with a trailing comma.
                                        toWrite = toWrite + COLUMNSEPARATOR + dr[i].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                    }
                                    // Dropping the last character removes the trailing
                                    // FIELDSEPARATOR only when that separator is a single
                                    // character.
                                    toWrite = toWrite.Substring(0, toWrite.Length - 1);
                                    streamWriter.WriteLine(toWrite);
                                    // The checksum input is the lines joined without their line
                                    // breaks, so it is not the hash of the file's bytes.
                                    compareToWriteContent += toWrite;
                                    toWrite = "";
                                }
                                // The writer and stream are closed before File.Move, because an
                                // open handle would block the rename.
                                streamWriter.Close();
                                fs.Close();

                                // The checksum is computed once the day's rows are all written,
                                // then embedded in the final name, for example
                                // IN_7_20230405_<hash>.CSV.
                                checkSumValue = getMd5Hash(compareToWriteContent);

                                {
                                    File.Move(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION,
                                              VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + checkSumValue + "." + FILEEXTENSION);
                                }

                                // The reset keeps one day's content out of the next day's
                                // checksum.
                                compareToWriteContent = "";
                            }
                        }
                       
                       
                        
                        // Whole sales files named "<alias>_<ERPCODE>_SALE.<ext>" in the input
                        // folder are copied into WHOLEFILEFOLDERPATH, overwriting any existing
                        // copy, and then removed from the input folder.
                        foreach (FileSystemInfo fl in di.GetFileSystemInfos(COMPANYALIAS + "_" + dtrFiletypeMaster["ERPCODE"].ToString() + "_SALE." + FILEEXTENSION))
                        {
                            if (File.Exists(FOLDERPATH + "/" + fl.Name))
                            {
                                File.Copy(FOLDERPATH + "/" + fl.Name, WHOLEFILEFOLDERPATH + "/" + fl.Name, true);
                                File.Delete(FOLDERPATH + "/" + fl.Name);
                            }                            
                        }
                        // The next block opens conn1 again if it finds it closed.
                        conn1.Close();

                    }




                    //Purchase file 
                    if (dtrFiletypeMaster["FileSequence"].ToString().Contains("DN") || dtrFiletypeMaster["FileSequence"].ToString().Contains("PURCHASE"))
                    {
                        // The purchase block mirrors the sales block. It reads PURCHASES and
                        // writes files prefixed "DN".
                        filePrefix = "DN";

                        txtToDt.WriteToLogFile("Files Creation Started " + dtrFiletypeMaster["ERPCODE"].ToString(),
                        filePrefix);


                        // This uses the same unit-conversion chain as sales, applied to
                        // PurchaseQuantity with the purchase row's txtBPC.
                        strSQLQuery = "case when UPCFromTextFile = 1 then (PurchaseQuantity*PURCHASES.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then PurchaseQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (PurchaseQuantity*PURCHASES.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then PurchaseQuantity*PItem.Volume " +
                                       " else PurchaseQuantity end " +
                                       "	 end " +
                                       " end " ;

                        FileCreationSeq2 = "case when UPCFromTextFile = 1 then (FreeQuantity*PURCHASES.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then FreeQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (FreeQuantity*PURCHASES.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then FreeQuantity*PItem.Volume " +
                                       " else FreeQuantity end " +
                                       "	 end " +
                                       " end " ;
                                      

                        if (conn1.State == ConnectionState.Closed)
                            conn1.Open();
                       

                        if (FILETYPE == "CSV")
                        {

                            // The column aliases match the sales layout: SupplierCode fills
                            // vendorcode, and billnumber and billdate fill the challan columns.
                            // This keeps the ten-column order identical across file types.
                            FileCreationSeq = "SELECT distinct replace(Vouchernumber,'''','``') as Vouchernumber,REPLACE(CONVERT(CHAR(15), voucherdate, 106),' ','/') as voucherdate,replace(SupplierCode,'''','``') as vendorcode,replace(itemcode,'''','``') as productcode,cast(cast(" + strSQLQuery + " as numeric(18,4)) as varchar) as salequantity,cast(cast(" + FileCreationSeq2 + " as numeric(18,4)) as varchar) as freequantity,replace(billnumber,'''','``') as chalannumber,REPLACE(CONVERT(CHAR(15), billdate, 106),' ','/') as chalandate,cast(txtBPC as varchar) as packing,cast(PriceToStockiest as numeric(18,2)) as prst FROM PURCHASES, pitem,itemlink, Pdistributor where voucherdate>='" + MainMonthIndex.ToString("dd/MMM/yyyy") + "' and  voucherdate<='" + ToDateTime.ToString("dd/MMM/yyyy") + "' and PURCHASES.Distributorid=? and pitem.ItemId=itemlink.TargetId  and PURCHASES.ItemId=itemlink.TargetId and PURCHASES.DistributorId=itemlink.distributorid  and PURCHASES.ItemId= pitem.ItemId and PURCHASES.ItemCode=itemlink.Code and PDistributor.DistributorId=PURCHASES.DistributorId and itemlink.DistributorId=PDistributor.DistributorId  and itemlink.Status = '1' ";
                            // Only "purchases" and "pitem" are rewritten here; itemlink and
                            // pdistributor are shared by both halves of the union.
                            competitionQuery = FileCreationSeq.ToLower().Replace("purchases", "CompetitionPURCHASES").Replace("pitem", "PItemCompetition");
                            FileCreationSeq = FileCreationSeq + " union " + competitionQuery + " order by voucherdate, vouchernumber, vendorcode, productcode, SaleQuantity ";
                        }

                        OdbcDataAdapter MyCommand = new OdbcDataAdapter(FileCreationSeq, conn1);

                        MyCommand.SelectCommand.CommandTimeout = 0;
                        // Positional binding again: one value for each half of the union.
                        MyCommand.SelectCommand.Parameters.AddWithValue("@DistributorId", DIST_ID);
                        MyCommand.SelectCommand.Parameters.AddWithValue("@CompetitionDistributorId", DIST_ID);

                        DataTable dtCustomer = new System.Data.DataTable("Customer");

                        if (FILETYPE == "CSV")
                            MyCommand.Fill(dtCustomer);

                        if (dtrFiletypeMaster["FileType"].ToString().ToUpper() == "CSV")
                        {
                            foreach (DateTime day in EachDay(MainMonthIndex, ToDateTime))
                            {
                                string strFileName = filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION;
                                FileInfo[] fInfo = di1.GetFiles(strFileName);

                                if (fInfo.Length == 0)
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                else
                                {
                                    File.Delete(VERIFIEDFOLDERPATH + "/" + fInfo[0].Name);
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                }

                                streamWriter = new StreamWriter(fs);

                                DataRow[] drCust = dtCustomer.Select(" voucherdate = '" + day.Date.ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC,vendorcode ASC,productcode ASC,salequantity ASC");

                                foreach (DataRow dr in drCust)
                                {
                                    // The column count comes from the PURCHASE settings table.
                                    for (int i = 0; i < dtXMLPurchase.Rows.Count; i++)
                                    {
                                        toWrite = toWrite + COLUMNSEPARATOR + dr[i].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                    }
                                    toWrite = toWrite.Substring(0, toWrite.Length - 1);
                                    streamWriter.WriteLine(toWrite);
                                    compareToWriteContent += toWrite;
                                    toWrite = "";
                                }
                                streamWriter.Close();
                                fs.Close();

                                checkSumValue = getMd5Hash(compareToWriteContent);

                               {
                                    File.Move(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION,
                                              VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + checkSumValue + "." + FILEEXTENSION);
                                }
                                compareToWriteContent = "";
                            }
                        }
                       

                        // Here the files come straight from the directory listing, with no
                        // File.Exists check. They are copied with overwrite and then deleted.
                        foreach (FileSystemInfo fl in di.GetFileSystemInfos(COMPANYALIAS + "_" + dtrFiletypeMaster["ERPCODE"].ToString() + "_PURCHASE." + FILEEXTENSION))
                        {
                            
                            File.Copy(FOLDERPATH + "/" + fl.Name, WHOLEFILEFOLDERPATH + "/" + fl.Name, true);
                            File.Delete(FOLDERPATH + "/" + fl.Name);
                        }

                       

                    }




                    

                    // The other-transaction block reads OTHERTRANSACTION and writes files prefixed
                    // "OT". Its whole files carry the "_ADJUSTMENT" name.
                    if (dtrFiletypeMaster["FileSequence"].ToString().Contains("OT") || dtrFiletypeMaster["FileSequence"].ToString().Contains("ADJUSTMENT"))
                    {
                        filePrefix = "OT";

                        txtToDt.WriteToLogFile("Files Creation Started " + dtrFiletypeMaster["ERPCODE"].ToString(),
                        filePrefix);


                        // This uses the same unit-conversion chain as sales, applied to
                        // OTHERTRANSACTION's txtBPC.
                        strSQLQuery = "case when UPCFromTextFile = 1 then (SaleQuantity*OTHERTRANSACTION.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then SaleQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (SaleQuantity*OTHERTRANSACTION.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then SaleQuantity*PItem.Volume " +
                                       " else SaleQuantity end " +
                                       "	 end " +
                                       " end " ;

                        FileCreationSeq2 = "case when UPCFromTextFile = 1 then (FreeQuantity*OTHERTRANSACTION.txtBPC) / bpc " +
                                       " when UPCFromTextFile =0 then " +
                                       " case when Pdistributor.UNITFROMVOLUME = 1 then FreeQuantity*PItem.Volume " +
                                       " when Pdistributor.UNITFROMVOLUME = 0 then " +
                                       " case when QuantityInCase=1 then (FreeQuantity*OTHERTRANSACTION.txtBPC) / bpc " +
                                       " when ItemLink.UNITFROMVOLUME=1 then FreeQuantity*PItem.Volume " +
                                       " else FreeQuantity end " +
                                       "	 end " +
                                       " end " ;

                        if (conn1.State == ConnectionState.Closed)
                            conn1.Open();

                       

                        if (FILETYPE == "CSV")
                        {

                            // The layout matches sales, including customercode as vendorcode and
                            // the chalan columns.
                            FileCreationSeq = "SELECT distinct replace(Vouchernumber,'''','``') as Vouchernumber,REPLACE(CONVERT(CHAR(15), voucherdate, 106),' ','/') as voucherdate,replace(customercode,'''','``') as vendorcode,replace(itemcode,'''','``') as productcode,cast(cast(" + strSQLQuery + " as numeric(18,4)) as varchar) as salequantity,cast(cast("+ FileCreationSeq2 + " as numeric(18,4)) as varchar) as freequantity,replace(chalannumber,'''','``') as chalannumber,REPLACE(CONVERT(CHAR(15), chalandate, 106),' ','/') as  chalandate,cast(txtBPC as varchar) as packing,cast(PriceToStockiest as numeric(18,2)) as prst FROM OTHERTRANSACTION, pitem,itemlink, Pdistributor where voucherdate>='" + MainMonthIndex.ToString("dd/MMM/yyyy") + "' and  voucherdate<='" + ToDateTime.ToString("dd/MMM/yyyy") + "' and OTHERTRANSACTION.Distributorid=? and pitem.ItemId=itemlink.TargetId  and OTHERTRANSACTION.ItemId=itemlink.TargetId and OTHERTRANSACTION.DistributorId=itemlink.distributorid  and OTHERTRANSACTION.ItemId= pitem.ItemId and OTHERTRANSACTION.ItemCode=itemlink.Code and PDistributor.DistributorId=OTHERTRANSACTION.DistributorId and itemlink.DistributorId=PDistributor.DistributorId  and itemlink.Status = '1' ";

                            // Lowercasing first lets the table rename match regardless of the
                            // casing in the query text.
                            competitionQuery = FileCreationSeq.ToLower().Replace("othertransaction", "CompetitionOTHERTRANSACTION").Replace("pitem", "PItemCompetition");
                            FileCreationSeq = FileCreationSeq + " union " + competitionQuery + " order by voucherdate, vouchernumber, vendorcode, productcode, SaleQuantity ";
                        }

                        OdbcDataAdapter MyCommand = new OdbcDataAdapter(FileCreationSeq, conn1);

                        MyCommand.SelectCommand.CommandTimeout = 0;
                        MyCommand.SelectCommand.Parameters.AddWithValue("@DistributorId", DIST_ID);
                        MyCommand.SelectCommand.Parameters.AddWithValue("@CompetitionDistributorId", DIST_ID);

                        DataTable dtCustomer = new System.Data.DataTable("Customer");

                        if (FILETYPE == "CSV")
                            MyCommand.Fill(dtCustomer);

                        if (dtrFiletypeMaster["FileType"].ToString().ToUpper() == "CSV")
                        {
                            foreach (DateTime day in EachDay(MainMonthIndex, ToDateTime))
                            {

                                string strFileName = filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_*." + FILEEXTENSION;
                                FileInfo[] fInfo = di1.GetFiles(strFileName);

                                if (fInfo.Length == 0)
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                else
                                {
                                    File.Delete(VERIFIEDFOLDERPATH + "/" + fInfo[0].Name);
                                    fs = File.Create(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION);
                                }

                                streamWriter = new StreamWriter(fs);

                                DataRow[] drCust = dtCustomer.Select(" voucherdate = '" + day.Date.ToString(strCommonDateFormat, System.Globalization.CultureInfo.InvariantCulture) + "'", "vouchernumber ASC,voucherdate ASC,vendorcode ASC,productcode ASC,salequantity ASC");

                                foreach (DataRow dr in drCust)
                                {
                                    // The column count comes from the OTHERTRANS settings table.
                                    for (int i = 0; i < dtXMLOtherTrans.Rows.Count; i++)
                                    {
                                        toWrite = toWrite + COLUMNSEPARATOR + dr[i].ToString() + COLUMNSEPARATOR + FIELDSEPARATOR;
                                    }
                                    toWrite = toWrite.Substring(0, toWrite.Length - 1);
                                    streamWriter.WriteLine(toWrite);
                                    compareToWriteContent += toWrite;
                                    toWrite = "";
                                }
                                streamWriter.Close();
                                fs.Close();

                                checkSumValue = getMd5Hash(compareToWriteContent);

                               {
                                    File.Move(VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "." + FILEEXTENSION,
                                              VERIFIEDFOLDERPATH + "/" + filePrefix + "_" + int.Parse(DIST_ID).ToString() + "_" + day.Date.ToString("yyyyMMdd") + "_" + checkSumValue + "." + FILEEXTENSION);
                                }
                                compareToWriteContent = "";
                            }
                        }
                       

                        // Whole adjustment files are archived only after all the daily files for
                        // this distributor row are written.
                        foreach (FileSystemInfo fl in di.GetFileSystemInfos(COMPANYALIAS + "_" + dtrFiletypeMaster["ERPCODE"].ToString() + "_ADJUSTMENT." + FILEEXTENSION))
                        {
                           
                            File.Copy(FOLDERPATH + "/" + fl.Name, WHOLEFILEFOLDERPATH + "/" + fl.Name, true);
                            File.Delete(FOLDERPATH + "/" + fl.Name);
                        }

                        
                        
                        conn1.Close();
                    }
                    

                    // The retailer files are not built from the database. The whole file already
                    // in the input folder is validated and then split.
                    if (dtrFiletypeMaster["FileSequence"].ToString().Contains("AD") || dtrFiletypeMaster["FileSequence"].ToString().Contains("RETAILER"))
                    {

                        txtToDt.WriteToLogFile("Files Creation Started " + dtrFiletypeMaster["ERPCODE"].ToString(), 
                        "AD");

                        // The work runs only for naming convention "2"; other values log the start
                        // and do nothing else.
                        if (dtrFiletypeMaster["NamingConvension"].ToString() == "2")
                        {
                            //--------------------------Start AD-----------------------------

                            if (dtrFiletypeMaster["FileType"].ToString().ToUpper() == "CSV")
                            {

                                foreach (FileSystemInfo fl in di.GetFileSystemInfos(COMPANYALIAS + "_" + dtrFiletypeMaster["ERPCODE"].ToString() + "_RETAILER." + FILEEXTENSION))
                                {
                                    // The file is processed further only when validateADPRFileCSV
                                    // returns true. Files that fail stay in the input folder.
                                    bool bfileWritten = validateADPRFileCSV(FOLDERPATH, CUSTOMER, fl.Name, dtXMLRetailer, "AD");

                                    if (bfileWritten)
                                    {
                                        txtToDt.WriteToLogFile("MainForm_Load ",
                                        "Perfect AD file");

                                        // Daily splitting happens only when SPLITFILEPERIOD is
                                        // exactly "DAY". The id is padded to two digits, so "7"
                                        // becomes "07".
                                        if (SPLITFILEPERIOD == "DAY")
                                            splitFileDaywiseNewNaming(FOLDERPATH, fl.Name, int.Parse(DIST_ID).ToString().PadLeft(2, '0'),
                                                                        dtXMLRetailer, "AD");
                                        
                                        // A valid file is archived whether or not it was split.
                                        File.Copy(FOLDERPATH + "/" + fl.Name, WHOLEFILEFOLDERPATH + "/" + fl.Name, true);
                                        File.Delete(FOLDERPATH + "/" + fl.Name);
                                    }
                                }
                            }
                            //--------------------------End AD-----------------------------

                        }


                    }
                    
                    // The product block follows the same validate, split and archive sequence as
                    // the retailer block, using the PRODUCT layout and "_PRODUCT" file names.
                    if (dtrFiletypeMaster["FileSequence"].ToString().Contains("PR") || dtrFiletypeMaster["FileSequence"].ToString().Contains("PRODUCT"))
                    {

                        txtToDt.WriteToLogFile("Files Creation Started " + dtrFiletypeMaster["ERPCODE"].ToString(), 
                                    "PR");

                        if (dtrFiletypeMaster["NamingConvension"].ToString() == "2")
                        {
                            //--------------------------Start PR-----------------------------
                            

                            if (dtrFiletypeMaster["FileType"].ToString().ToUpper() == "CSV")
                            {

                                foreach (FileSystemInfo fl in di.GetFileSystemInfos(COMPANYALIAS + "_" + dtrFiletypeMaster["ERPCODE"].ToString() + "_PRODUCT." + FILEEXTENSION))
                                {
                                    bool bfileWritten = validateADPRFileCSV(FOLDERPATH, CUSTOMER, fl.Name, dtXMLProduct, "PR");

                                    if (bfileWritten)
                                    {
                                        txtToDt.WriteToLogFile("MainForm_Load ",
                                        "Perfect PR file");

                                        // This uses the same "DAY" test and two-digit padding as
                                        // the retailer split.
                                        if (SPLITFILEPERIOD == "DAY")
                                            splitFileDaywiseNewNaming(FOLDERPATH, fl.Name, int.Parse(DIST_ID).ToString().PadLeft(2, '0'),
                                                                        dtXMLProduct, "PR");
                                        
                                        File.Copy(FOLDERPATH + "/" + fl.Name, WHOLEFILEFOLDERPATH + "/" + fl.Name, true);
                                        File.Delete(FOLDERPATH + "/" + fl.Name);
                                    }
                                }
                            }
                            //--------------------------End PR-----------------------------
                        }
                    }
                    
                }

                txtToDt.WriteToLogFile("splitFileDaywiseFromDBaseFirstTime ",
                                                                            "Ended");

                // Closing conn also ends the distributor reader opened on it.
                conn.Close();
            }
            catch (Exception exp1)
            {
                // Only the exception message is recorded, under the label "importFiles".
                txtToDt.WriteToAppLogFile("importFiles ", exp1.Message);
            }
            finally
            {
                // Closes conn on the error path; conn1 is not closed here.
                if(conn.State == ConnectionState.Open)
                    conn.Close();
            }

        }

        /// <summary>
        /// Returns another process with the same name either when its executable path matches this
        /// one, ignoring case, or when it runs under the same top-level folder. It returns null
        /// when neither is found.
        /// </summary>
        public Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            // Candidates are matched by process name only; the path and folder checks then narrow
            // them down.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //Loop through the running processes in with the same name 
            string strRunningClient = string.Empty;
            // This must be the full path of the running executable, because its folder name
            // decides the match.
            string strCurrentProcessPath = current.MainModule.FileName;
            // Skipping the first three characters removes a drive root such as "C:\". For example,
            // "D:\Alpha\Tool\x.exe" becomes "Alpha\Tool\x.exe".
            string strRunningClientPath = strCurrentProcessPath.Substring(3, (strCurrentProcessPath.Length - 3));
            // Takes the text before the first separator, giving "Alpha" in the example. The
            // executable must sit at least one folder below the root, or IndexOf returns -1 and
            // Substring throws.
            string strCurrentClientFolder = strRunningClientPath.Substring(0, strRunningClientPath.IndexOf(Path.DirectorySeparatorChar));

            foreach (Process process in processes)
            {
                //Ignore the current process 
                if (process.Id != current.Id)
                {
                    //Make sure that the process is running from the exe file.
                    strRunningClient = process.MainModule.FileName;
                    // The other process's path is reduced the same way, so the two folder names
                    // can be compared.
                    string strRunningClientPath1 = strRunningClient.Substring(3, (strRunningClient.Length - 3));
                    string strRunningClientFolder = strRunningClientPath1.Substring(0, strRunningClientPath1.IndexOf(Path.DirectorySeparatorChar));

                    txtToDt.WriteToLogFile("strRunningClientFolder ",
                                            strRunningClientFolder);
                    txtToDt.WriteToLogFile("strCurrentClientFolder ",
                                            strCurrentClientFolder);
                    //Return the other process instance.  
                    if (strCurrentProcessPath.ToLower() != strRunningClient.ToLower())
                    {
                        // A different executable path still counts as the same client when the
                        // top-level folder matches, for example "D:\Alpha\A\x.exe" and
                        // "E:\Alpha\B\x.exe".
                        if (strRunningClientFolder == strCurrentClientFolder)
                        {
                            txtToDt.WriteToLogFile("Inside process ",
                                            "process client same ");
                            return process;
                        }
                    }
                    else
                    {
                        txtToDt.WriteToLogFile("Inside process ",
                                            "process path same");
                        // An identical path returns at once, without comparing folders.
                        return process;
                    }
                    
                }
            }
            //No other instance was found, return null.  
            return null;
        }
    }
}
