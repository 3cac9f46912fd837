/*
 * Checks one distributor's batch of data files, one file type at a time in a configured order, and
 * then decides where each file goes based on the result. Each validator stores its outcome in
 * fields that later types read. Sales, purchase and adjustment files depend on the product flag.
 * Bill, closing stock and returns files depend on the sale flag. The retailer file depends on data
 * flags set by sale, bill and adjustment files. Passing files are split or recorded as hash
 * entries according to the approval, differential and import-location settings. When the pass
 * count equals TOTALFILES, the batch moves to WHOLEFILEFOLDERPATH, and the exit handler runs on
 * every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using MonitoringProcess;
using System.Net.Mail;
using Ionic.Zip;
using Microsoft.Win32;
using System.Linq;

namespace FileInspection
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Files are listed through the di field but read, copied and deleted through paths built
        /// as FOLDERPATH + "/" + name, so the code relies on both referring to the same folder.
        /// Only the FILENAMING values "2" and "3" do any work. Any other value goes straight to the
        /// finally block and the exit handler.
        /// </summary>
        private void importFiles(string FOLDERPATH)
        {
            // Position in strArrFileSequenceDist, advanced once per file matched by the outer
            // loop, so the Nth matching file selects the Nth configured type. The array needs at
            // least as many entries as there are matching files; otherwise the indexing throws and
            // control reaches the catch block, which reads i again.
            int i = 0;
            // Counts files that passed every check for their type. After the loop its text form is
            // compared with TOTALFILES to decide whether the whole batch is moved, so any failed
            // or uncounted file keeps the batch in FOLDERPATH.
            int pcount = 0;
            try
            {
                // The inner try turns any exception into a log line and an optional monitoring
                // record, while the outer finally still calls the exit handler afterwards, even if
                // the catch block itself throws.
                try
                {
                    txtToDt.WriteToLogFile("Without OLEDB importFiles start ", " called ");
                    string dist_IN_name = "";
                    // Naming scheme "2": files are named alias_code_TYPE..., and each configured
                    // type is handled by its own switch case in the order given by
                    // strArrFileSequenceDist.
                    if (FILENAMING == "2")
                    {
                        // This loop only drives i: fi is never read inside it. The inner search
                        // therefore runs once per matching file, each time with the next type
                        // name. Example: with five matching files, i takes 0 to 4, and the types
                        // at those five positions are searched in turn.
                        foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                        {
                            // Narrows the search to names that begin with alias, code and the
                            // current type, such as ABC_D01_SALE*.txt. Every match is handled, and
                            // each one can overwrite the shared result flags for that type.
                            foreach (FileInfo fileToCheck in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i] + "*." + FILEEXTENSION))
                            {
                                // The directory search can return names whose case differs from
                                // the configured prefix, so the name is checked both upper-cased
                                // and as is. Example: prefix "ABC_D01_SALE" matches
                                // "abc_d01_sale_1.txt" through the upper-cased form, but a
                                // lower-case prefix "abc_d01_sale" does not match
                                // "ABC_D01_SALE_1.TXT" in either form and falls to the
                                // invalid-name branch.
                                if (fileToCheck.Name.ToUpper().Contains(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i]) ||
                                fileToCheck.Name.Contains(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i]))
                                {

                                    // The cases read and write shared flags such as flagPR,
                                    // flagIN, DataflagIN and DataFlagOT, so the order of names in
                                    // strArrFileSequenceDist decides which earlier results a later
                                    // case sees. A type name with no case skips the switch and
                                    // only resets the period flags below.
                                    switch (strArrFileSequenceDist[i])
                                    {
                                        // The retailer file is validated at once only when
                                        // DataflagIN or DataFlagOT is already true. These flags
                                        // are set by sale, bill or adjustment files and are not
                                        // cleared in this method, so a value left from an earlier
                                        // call still counts.
                                        case "RETAILER":
                                            if (DataflagIN || DataFlagOT)
                                                flagAD = validateADPRFile(FOLDERPATH, CUSTOMER, fileToCheck.Name, dtXMLRetailer, "AD");
                                            else
                                            {
                                                // Without that data, CHECKBYPRODUCT "YES" skips the
                                                // retailer check and adds a line to the mail body.
                                                // flagAD then keeps whatever value it already had.
                                                if (CHECKBYPRODUCT == "YES")
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "RETAILER file not checked because SALE or ADJUSTMENT file not valid");
                                                    // MailErrorBody collects HTML fragments, each ending
                                                    // in <br/> here. Period-rejection notes further down
                                                    // are appended without that separator.
                                                    MailErrorBody = MailErrorBody + distName + ": RETAILER file not checked because SALE or ADJUSTMENT file not valid <br/> ";
                                                }
                                                else
                                                {
                                                    // Any other CHECKBYPRODUCT value validates the
                                                    // retailer file anyway and handles the whole result
                                                    // in this branch. The block at flagAD below then
                                                    // does nothing, because both data flags are false on
                                                    // this path, so the file is never counted twice.
                                                    flagAD = validateADPRFile(FOLDERPATH, CUSTOMER, fileToCheck.Name, dtXMLRetailer, "AD");
                                                    if (flagAD == true)
                                                    {
                                                        txtToDt.WriteToLogFile("MainForm_Load ", "Perfect RETAILER file");
                                                        pcount++;
                                                        // Routing tree used by every type. If no approval is
                                                        // needed and differential import is on, a DAY period
                                                        // splits the file by day, but only while
                                                        // isNonFWHCImportStart is true, and then writes a
                                                        // hash entry. For the retailer file, other periods
                                                        // do nothing. Without differential import, or when
                                                        // approval is required, only the hash entry is
                                                        // written. Each hash entry is written only when
                                                        // IMPORTAT is "SERVER".
                                                        if (!IsApprovalRequired)
                                                        {
                                                            if (IsDifferentialImport)
                                                            {
                                                                if (SPLITFILEPERIOD == "DAY")
                                                                {
                                                                    if (isNonFWHCImportStart)
                                                                    {
                                                                        splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLRetailer, "AD");
                                                                    }

                                                                    // The split happens before the hash entry is
                                                                    // written. At any import location other than the
                                                                    // server, a split file gets no hash entry at all.
                                                                    if (IMPORTAT == "SERVER")
                                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A failed retailer file is still recorded at the
                                                        // server, with flagAD false passed as the result.
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                    }
                                                }
                                            }

                                            // Finishes the retailer file when it was validated on
                                            // the data-flag path. DataflagIN is checked first, so
                                            // when both data flags are true only its branch runs
                                            // and pcount rises once.
                                            if (flagAD == true)
                                            {
                                                if (DataflagIN)
                                                {
                                                    String[] lineOfFile = System.IO.File.ReadAllLines(FOLDERPATH + "/" + fileToCheck.Name);
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect RETAILER file");
                                                    pcount++;
                                                    dist_IN_name = dist_IN_name + "RETAILER,"; // represents individual files

                                                    // Same routing tree as in the branch above, now
                                                    // applied to a retailer file that passed with sales
                                                    // data present.
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (isNonFWHCImportStart)
                                                                {
                                                                    splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLRetailer, "AD");
                                                                }

                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                    }

                                                }
                                                else if (DataFlagOT)
                                                {
                                                    // Reached when only adjustment vendor data was
                                                    // present. The count and routing match the
                                                    // DataflagIN branch.
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect RETAILER file");
                                                    pcount++;

                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (isNonFWHCImportStart)
                                                                {
                                                                    splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLRetailer, "AD");
                                                                }

                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "AD", dtRETAILER, flagAD);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Logged both when validation failed and when the
                                                // check was skipped under CHECKBYPRODUCT with flagAD
                                                // still false.
                                                txtToDt.WriteToLogFile("MainForm_Load ", "RETAILER file not present or invalid");
                                            }

                                            break;
                                        case "PRODUCT":
                                            // The product file is always validated, against ITEM.
                                            // Its result, flagPR, gates the sale, purchase,
                                            // adjustment and returns checks that come after it in
                                            // the sequence.
                                            flagPR = validateADPRFile(FOLDERPATH, ITEM, fileToCheck.Name, dtXMLProduct, "PR");
                                            if (flagPR == true)
                                            {
                                                txtToDt.WriteToLogFile("MainForm_Load ", "Perfect PRODUCT file");
                                                pcount++;
                                                dist_IN_name = dist_IN_name + "PRODUCT,"; // represents individual files
                                                // A valid product file follows the routing tree.
                                                // Under a DAY period it is split only while
                                                // isNonFWHCImportStart is true, and it is never
                                                // split by month.
                                                if (!IsApprovalRequired)
                                                {
                                                    if (IsDifferentialImport)
                                                    {
                                                        if (SPLITFILEPERIOD == "DAY")
                                                        {
                                                            if (isNonFWHCImportStart)
                                                            {
                                                                splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLProduct, "PR");
                                                            }

                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "PR", dtPRODUCT, flagPR);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "PR", dtPRODUCT, flagPR);
                                                    }
                                                }
                                                else
                                                {
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "PR", dtPRODUCT, flagPR);
                                                }
                                            }
                                            else
                                            {
                                                // A failed product file is still recorded at the
                                                // server, with flagPR false, before the failure is
                                                // logged.
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "PR", dtPRODUCT, flagPR);
                                                txtToDt.WriteToLogFile("MainForm_Load ", "PRODUCT file not present or invalid");
                                            }
                                            break;
                                        case "SALE":
                                            // With a valid product file the sale file is
                                            // validated. Otherwise CHECKBYPRODUCT "YES" skips it
                                            // and leaves flagIN at its earlier value, and any
                                            // other setting validates it regardless.
                                            if (flagPR)
                                                flagIN = validateINOTDNFile(FOLDERPATH, SALES, fileToCheck.Name, dtXMLSales, "IN");
                                            else
                                            {
                                                if (CHECKBYPRODUCT == "YES")
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "SALE file not checked because PRODUCT file not valid");
                                                }
                                                else
                                                {
                                                    flagIN = validateINOTDNFile(FOLDERPATH, SALES, fileToCheck.Name, dtXMLSales, "IN");
                                                }
                                            }
                                            if (flagIN == true)
                                            {
                                                dist_IN_name = dist_IN_name + "SALE,"; // represents individual files

                                                // A sale file of three or more lines marks sales
                                                // data as present for the retailer step. Shorter
                                                // files leave DataflagIN unchanged rather than
                                                // clearing it; for example, a two-line file keeps
                                                // any earlier true.
                                                String[] lineOfFile = System.IO.File.ReadAllLines(FOLDERPATH + "/" + fileToCheck.Name);
                                                if (lineOfFile.Length >= 3)
                                                {
                                                    DataflagIN = true;
                                                }
                                                bool flagSALE = false;
                                                // Both further checks always run, because each
                                                // result is stored before the two are combined. The
                                                // sale file passes only when the CSV step and the
                                                // invoice-uniqueness check of type IN both succeed.
                                                flagSALE = validateAndCreateCSV("SALE");
                                                bool flagIN1 = false;
                                                flagIN1 = validateForUniqueInvoice(fileToCheck.Name.ToString(), "IN");

                                                if (flagSALE && flagIN1)
                                                {
                                                    // pcount rises only after all three sale checks have
                                                    // passed, so a file that fails either of them keeps
                                                    // the batch from being moved whole.
                                                    pcount++;
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect SALE file");
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                // A false returnPeriodFlag means this file's period
                                                                // was rejected. This flag and the two isFileFor
                                                                // flags are reset after every file, so a rejection
                                                                // from one file never carries into the next.
                                                                if (returnPeriodFlag == true)
                                                                {
                                                                    if (isNonFWHCImportStart)
                                                                    {
                                                                        splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLSales, "IN");
                                                                    }
                                                                    if (IMPORTAT == "SERVER")
                                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "IN", dtSALES, flagIN);
                                                                }
                                                                else
                                                                {
                                                                    // A rejected differential file gets a hash entry
                                                                    // under validName with "_PeriodRejected" appended,
                                                                    // then moves to PeriodRejectedDiffPath. Copying with
                                                                    // overwrite and then deleting acts as a move that
                                                                    // replaces an older copy. If the copy throws, the
                                                                    // delete is skipped and the source stays in place.
                                                                    if (isFileForDiff)
                                                                    {
                                                                        if (IMPORTAT == "SERVER")
                                                                            EntryInFileWiseHashCode(validName + "_PeriodRejected", fileToCheck.Name, "IN", dtSALES, flagIN);
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedDiffPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        // Removing the path keeps list in step with the file
                                                                        // that has just left FOLDERPATH. The key is built
                                                                        // the same way, as FOLDERPATH + "/" + name.
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name);
                                                                    }
                                                                    else if (isFileForOld)
                                                                    {
                                                                        // A file marked isFileForOld goes to
                                                                        // PeriodRejectedOldPath with no hash entry. If
                                                                        // neither flag is set, the file stays where it is
                                                                        // but is still logged and mailed as period-rejected.
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedOldPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name);
                                                                    }
                                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Period Rejected File " + fileToCheck.Name + " ");
                                                                    MailErrorBody = MailErrorBody + " Period Rejected File " + fileToCheck.Name;
                                                                }
                                                            }
                                                            // MONTH is tested separately from DAY. A sale file
                                                            // is split by month only when its period was
                                                            // accepted, and in this mode nothing is recorded at
                                                            // the server.
                                                            if (SPLITFILEPERIOD == "MONTH")
                                                            {
                                                                if (returnPeriodFlag == true)
                                                                    splitFileMonthwise(FOLDERPATH, fileToCheck.Name, validName, dtXMLSales, "IN");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Without differential import the sale file is
                                                            // neither split nor period-checked; it is only
                                                            // recorded at the server.
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "IN", dtSALES, flagIN);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "IN", dtSALES, flagIN);
                                                    }
                                                }
                                                else
                                                {
                                                    // A failed CSV or uniqueness check clears flagIN,
                                                    // flagPR and flagAD. After that, later bill, closing
                                                    // stock and returns files fail their flagIN test,
                                                    // and later purchase, adjustment and returns checks
                                                    // see no valid product file.
                                                    flagIN = false;
                                                    flagPR = false;
                                                    flagAD = false;
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "IN", dtSALES, flagIN);
                                                }
                                            }
                                            else
                                            {
                                                // A sale file that failed or was skipped is recorded
                                                // with the current flagIN. When the check was
                                                // skipped, that value comes from before this file.
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "IN", dtSALES, flagIN);
                                            }
                                            break;
                                        case "PURCHASE":
                                            // Purchase files follow the same product gate as sale
                                            // files and are validated against PURCHASE, with
                                            // flagDN as the result. Their hash entries are written
                                            // with dtSALES and type DN.
                                            if (flagPR)
                                                flagDN = validateINOTDNFile(FOLDERPATH, PURCHASE, fileToCheck.Name, dtXMLPurchase, "DN");
                                            else
                                            {
                                                if (CHECKBYPRODUCT == "YES")
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "PURCHASE file not checked because PRODUCT file not valid");
                                                }
                                                else
                                                {
                                                    flagDN = validateINOTDNFile(FOLDERPATH, PURCHASE, fileToCheck.Name, dtXMLPurchase, "DN");
                                                }
                                            }
                                            if (flagDN == true)
                                            {
                                                bool flagPUR = false;
                                                flagPUR = validateAndCreateCSV("PURCHASE");
                                                bool flagDN1 = false;
                                                // The purchase file needs both the CSV step and an
                                                // invoice-uniqueness check of type DN. Unlike the
                                                // sale file, a failure here clears only flagDN.
                                                flagDN1 = validateForUniqueInvoice(fileToCheck.Name.ToString(), "DN");

                                                if (flagPUR && flagDN1)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect PURCHASE file");
                                                    dist_IN_name = dist_IN_name + "PURCHASE,"; // represents individual files
                                                    pcount++;
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (returnPeriodFlag == true)
                                                                {
                                                                    if (isNonFWHCImportStart)
                                                                    {
                                                                        splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLPurchase, "DN");
                                                                    }
                                                                    if (IMPORTAT == "SERVER")
                                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "DN", dtSALES, flagDN);
                                                                }
                                                                else
                                                                {
                                                                    // Period rejection works as for the sale file:
                                                                    // differential files get a "_PeriodRejected" hash
                                                                    // entry and move to PeriodRejectedDiffPath, and old
                                                                    // ones move to PeriodRejectedOldPath without one.
                                                                    if (isFileForDiff)
                                                                    {
                                                                        if (IMPORTAT == "SERVER")
                                                                            EntryInFileWiseHashCode(validName + "_PeriodRejected", fileToCheck.Name, "DN", dtSALES, flagDN);
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedDiffPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                    }
                                                                    else if (isFileForOld)
                                                                    {
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedOldPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                    }
                                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Period Rejected File " + fileToCheck.Name + " ");
                                                                    MailErrorBody = MailErrorBody + " Period Rejected File " + fileToCheck.Name;
                                                                }
                                                            }
                                                            // Unlike the sale branch, the month split for
                                                            // purchase files does not test returnPeriodFlag.
                                                            if (SPLITFILEPERIOD == "MONTH")
                                                                splitFileMonthwise(FOLDERPATH, fileToCheck.Name, validName, dtXMLPurchase, "DN");
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "DN", dtSALES, flagDN);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "DN", dtSALES, flagDN);
                                                    }
                                                }
                                                else
                                                {
                                                    flagDN = false;
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "DN", dtSALES, flagDN);
                                                }
                                            }
                                            else
                                            {
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "DN", dtSALES, flagDN);
                                            }
                                            break;
                                        case "ADJUSTMENT":
                                            // Adjustment files follow the same product gate, are
                                            // validated against OTHERTRNS as type OT, and on a
                                            // full pass also decide DataFlagOT for the retailer
                                            // step.
                                            if (flagPR)
                                                flagOT = validateINOTDNFile(FOLDERPATH, OTHERTRNS, fileToCheck.Name, dtXMLOtherTrans, "OT");
                                            else
                                            {
                                                if (CHECKBYPRODUCT == "YES")
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "ADJUSTMENT file not checked because PRODUCT file not valid");
                                                }
                                                else
                                                    flagOT = validateINOTDNFile(FOLDERPATH, OTHERTRNS, fileToCheck.Name, dtXMLOtherTrans, "OT");
                                            }
                                            if (flagOT == true)
                                            {
                                                bool flagADJ = false;
                                                flagADJ = validateAndCreateCSV("ADJUSTMENT");
                                                bool flagOT1 = false;
                                                // Both checks run before the result is combined. A
                                                // failure of either leaves the file uncounted and
                                                // DataFlagOT untouched.
                                                flagOT1 = validateForUniqueInvoice(fileToCheck.Name.ToString(), "OT");
                                                if (flagADJ && flagOT1)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect ADJUSTMENT file");
                                                    dist_IN_name = dist_IN_name + "ADJUSTMENT,"; // represents individual files
                                                    pcount++;
                                                    // Only adjustment files of three or more lines are
                                                    // inspected for vendor codes. Shorter files leave
                                                    // DataFlagOT as it was.
                                                    String[] lineOfFile = System.IO.File.ReadAllLines(FOLDERPATH + "/" + fileToCheck.Name);
                                                    if (lineOfFile.Length >= 3)
                                                    {
                                                        txtToDt.iniFileCreationIN(FOLDERPATH, fileToCheck.Name);
                                                        DataTable dt = new DataTable();

                                                        // Only CSV files are loaded into the table. For any
                                                        // other FILETYPE, dt stays empty, the loop below
                                                        // does not run, and DataFlagOT keeps its previous
                                                        // value.
                                                        if (FILETYPE == "CSV")
                                                        {
                                                            txtToDt.iniFileCreationINCSV(FOLDERPATH, fileToCheck.Name, FIELDSEPARATOR);
                                                            // The table is read as type "IN" with
                                                            // DISTDATEFORMAT. It must have a vendorcode column,
                                                            // because the loop below indexes rows by that name
                                                            // and would otherwise throw into the catch block.
                                                            dt = txtToDt.ReadCSVToTable(FOLDERPATH, fileToCheck.Name, "IN", DISTDATEFORMAT);
                                                        }

                                                        // DataFlagOT ends true as soon as one row has a
                                                        // non-empty vendorcode, and false only if every row
                                                        // is empty. Example: values "", "", "V7" set false,
                                                        // then false, then true, and the loop stops.
                                                        for (int rows = 0; rows < dt.Rows.Count; rows++)
                                                        {
                                                            // ToString turns a DBNull cell into an empty string,
                                                            // so a null vendor code counts as empty.
                                                            if (dt.Rows[rows]["vendorcode"].ToString() == "")
                                                            {
                                                                DataFlagOT = false;
                                                            }
                                                            else
                                                            {
                                                                DataFlagOT = true;
                                                                break;
                                                            }
                                                        }

                                                    }
                                                    // Routing matches the sale file, including period
                                                    // rejection. The month split below does not test
                                                    // returnPeriodFlag.
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (returnPeriodFlag == true)
                                                                {
                                                                    if (isNonFWHCImportStart)
                                                                    {
                                                                        splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLOtherTrans, "OT");
                                                                    }

                                                                    if (IMPORTAT == "SERVER")
                                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "OT", dtSALES, flagOT);
                                                                }
                                                                else
                                                                {
                                                                    if (isFileForDiff)
                                                                    {
                                                                        if (IMPORTAT == "SERVER")
                                                                            EntryInFileWiseHashCode(validName + "_PeriodRejected", fileToCheck.Name, "OT", dtSALES, flagOT);
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedDiffPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                    }
                                                                    else if (isFileForOld)
                                                                    {
                                                                        File.Copy(FOLDERPATH + "/" + fileToCheck.Name.ToString(), PeriodRejectedOldPath + "/" + fileToCheck.Name.ToString(), true);
                                                                        File.Delete(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                        list.Remove(FOLDERPATH + "/" + fileToCheck.Name.ToString());
                                                                    }
                                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Period Rejected File " + fileToCheck.Name + " ");
                                                                    MailErrorBody = MailErrorBody + " Period Rejected File " + fileToCheck.Name;
                                                                }
                                                            }

                                                            if (SPLITFILEPERIOD == "MONTH")
                                                                splitFileMonthwise(FOLDERPATH, fileToCheck.Name, validName, dtXMLOtherTrans, "OT");
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "OT", dtSALES, flagOT);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "OT", dtSALES, flagOT);
                                                    }
                                                }
                                                else
                                                {
                                                    // A failed CSV or invoice check clears only flagOT
                                                    // and records the file with that false result.
                                                    flagOT = false;
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "OT", dtSALES, flagOT);
                                                }

                                            }
                                            else
                                            {
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "OT", dtSALES, flagOT);
                                            }
                                            break;
                                        case "OUTSTANDING":
                                            // The outstanding file is validated on its own,
                                            // against ITEM, with no dependency on earlier flags.
                                            // It is never split; under differential import it gets
                                            // a hash entry only for a DAY period.
                                            flagOS = validateOSFile(FOLDERPATH, ITEM, fileToCheck.Name, dtXMLOutstanding, "OS");
                                            if (flagOS == true)
                                            {
                                                txtToDt.WriteToLogFile("MainForm_Load ", "Perfect OUTSTANDING file");
                                                pcount++;
                                                dist_IN_name = dist_IN_name + "OUTSTANDING,"; // represents individual files
                                                if (!IsApprovalRequired)
                                                {
                                                    if (IsDifferentialImport)
                                                    {
                                                        if (SPLITFILEPERIOD == "DAY")
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "OS", dtOUTSTANDING, flagOS);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "OS", dtOUTSTANDING, flagOS);
                                                    }
                                                }
                                                else
                                                {
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "OS", dtOUTSTANDING, flagOS);
                                                }
                                            }
                                            else
                                            {
                                                // A failed outstanding file is recorded at the
                                                // server with flagOS false and then logged.
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "OS", dtOUTSTANDING, flagOS);
                                                txtToDt.WriteToLogFile("MainForm_Load ", "OS file not present or invalid");
                                            }
                                            break;
                                        case "BILL":
                                            // The bill file is validated against SALES, but it
                                            // counts as passed only while flagIN is true. A bill
                                            // file therefore cannot pass if the sale result is
                                            // false when its turn comes.
                                            flagBL = validateBILLFile(FOLDERPATH, SALES, fileToCheck.Name, dtXMLBill, "BL");
                                            if (flagBL == true)
                                            {
                                                if (flagIN == true)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect BILL file");
                                                    dist_IN_name = dist_IN_name + "BILL,"; // represents individual files
                                                    // As with sale files, a bill file of three or more
                                                    // lines sets DataflagIN. This happens before the
                                                    // uniqueness check, so a bill that later fails that
                                                    // check has still enabled the retailer step.
                                                    String[] lineOfFile = System.IO.File.ReadAllLines(FOLDERPATH + "/" + fileToCheck.Name);
                                                    if (lineOfFile.Length >= 3)
                                                    {
                                                        DataflagIN = true;
                                                    }
                                                    bool flagbill = false;
                                                    // A bill that fails the uniqueness check is not
                                                    // counted. It is still recorded, with flagBL, which
                                                    // remains true at this point.
                                                    flagbill = validateForUniqueBILL(fileToCheck.Name.ToString());
                                                    if (flagbill)
                                                    {
                                                        pcount++;
                                                        if (!IsApprovalRequired)
                                                        {
                                                            if (IsDifferentialImport)
                                                            {
                                                                if (SPLITFILEPERIOD == "DAY")
                                                                {
                                                                    if (IMPORTAT == "SERVER")
                                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                                                }
                                                                // Under differential import, a MONTH period splits
                                                                // the bill by month with no period check, and a DAY
                                                                // period only writes the hash entry.
                                                                if (SPLITFILEPERIOD == "MONTH")
                                                                    splitFileMonthwise(FOLDERPATH, fileToCheck.Name, validName, dtXMLBill, "BL");
                                                            }
                                                            else
                                                            {
                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                                    }
                                                }
                                                else
                                                {
                                                    // A valid bill without a valid sale is recorded and
                                                    // logged but not counted, so pcount ends at least
                                                    // one short for this batch.
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect BILL file, but SALE file invalid ");
                                                }
                                            }
                                            else
                                            {
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "BL", dtBILL, flagBL);
                                            }
                                            break;
                                        case "CLOSINGSTOCK":
                                            // The closing-stock file is validated against ITEM.
                                            // Like the bill file, it is counted only while flagIN
                                            // is true, and it is never split.
                                            flagCL = validateCLFile(FOLDERPATH, ITEM, fileToCheck.Name, dtXMLClosingStock, "CL");
                                            if (flagCL == true)
                                            {
                                                if (flagIN == true)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect CLOSINGSTOCK file");
                                                    pcount++;
                                                    dist_IN_name = dist_IN_name + "CLOSINGSTOCK,"; // represents individual files
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "CL", dtCLOSINGS, flagCL);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "CL", dtCLOSINGS, flagCL);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "CL", dtCLOSINGS, flagCL);
                                                    }
                                                }
                                                else
                                                {
                                                    // A valid closing-stock file without a valid sale is
                                                    // recorded at the server but left out of pcount.
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "CL", dtCLOSINGS, flagCL);
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect CLOSINGSTOCK file, but SALE file invalid ");
                                                }
                                            }
                                            else
                                            {
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "CL", dtCLOSINGS, flagCL);
                                                txtToDt.WriteToLogFile("MainForm_Load ", "CL file not present or invalid");
                                            }
                                            break;
                                        case "RETURNS":
                                            // The returns file is validated, against PURCHASE as
                                            // type RT, only when flagPR is true, with no
                                            // CHECKBYPRODUCT fallback. Otherwise flagINReturn
                                            // keeps its previous value, and that value drives the
                                            // branch below.
                                            if (flagPR)
                                                flagINReturn = validateINOTDNFile(FOLDERPATH, PURCHASE, fileToCheck.Name, dtXMLReturn, "RT");
                                            if (flagINReturn == true)
                                            {
                                                // Returns also require flagIN from the sale file. A
                                                // valid returns file without it is recorded and
                                                // logged but not counted.
                                                if (flagIN == true)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect RETURNS file");
                                                    dist_IN_name = dist_IN_name + "RETURNS,"; // represents individual files
                                                    pcount++;
                                                    if (!IsApprovalRequired)
                                                    {
                                                        if (IsDifferentialImport)
                                                        {
                                                            if (SPLITFILEPERIOD == "DAY")
                                                            {
                                                                if (isNonFWHCImportStart)
                                                                {
                                                                    splitFileDaywiseNewNaming(FOLDERPATH, fileToCheck.Name, validName, dtXMLReturn, "RT");
                                                                }

                                                                if (IMPORTAT == "SERVER")
                                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "RT", dtRETURN, flagINReturn);
                                                            }
                                                            // The month split for returns has no period check,
                                                            // and as for the other types nothing is recorded at
                                                            // the server in MONTH mode.
                                                            if (SPLITFILEPERIOD == "MONTH")
                                                                splitFileMonthwise(FOLDERPATH, fileToCheck.Name, validName, dtXMLReturn, "RT");
                                                        }
                                                        else
                                                        {
                                                            if (IMPORTAT == "SERVER")
                                                                EntryInFileWiseHashCode(validName, fileToCheck.Name, "RT", dtRETURN, flagINReturn);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IMPORTAT == "SERVER")
                                                            EntryInFileWiseHashCode(validName, fileToCheck.Name, "RT", dtRETURN, flagINReturn);
                                                    }
                                                }
                                                else
                                                {
                                                    if (IMPORTAT == "SERVER")
                                                        EntryInFileWiseHashCode(validName, fileToCheck.Name, "RT", dtRETURN, flagINReturn);
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Perfect RETURNS file, but SALE file invalid ");
                                                }
                                            }
                                            else
                                            {
                                                if (IMPORTAT == "SERVER")
                                                    EntryInFileWiseHashCode(validName, fileToCheck.Name, "RT", dtRETURN, flagINReturn);
                                            }
                                            break;

                                    }
                                    // End of file 

                                    returnPeriodFlag = true;
                                    // These flags and returnPeriodFlag return to their defaults
                                    // after every file that passed the name check. The next file
                                    // starts with its period accepted and no rejection folder
                                    // chosen.
                                    isFileForDiff = false;
                                    isFileForOld = false;
                                }
                                else
                                {
                                    // Reached when the name contains the prefix in neither its
                                    // upper-cased nor its original form. The file stays in place,
                                    // and the mail body gets a line naming the distributor and the
                                    // file.
                                    txtToDt.WriteToLogFile("MainForm_Load ", "Invalid file name");
                                    MailErrorBody = MailErrorBody + distName + ": Invalid file name of " + fileToCheck.Name + " <br/> ";
                                }
                            }
                            // i advances even when the inner search found no file, so a missing
                            // type only leaves pcount lower.
                            i++;
                        }

                        // The batch is moved only when pcount matches TOTALFILES as text; for
                        // example, a pcount of 9 moves files only if TOTALFILES is exactly "9".
                        // Files already moved to a rejection folder no longer match this search,
                        // even though they were counted.
                        foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                        {
                            if (pcount.ToString() == TOTALFILES)
                            {
                                // Copying with overwrite and then deleting moves each file,
                                // replacing any file of the same name in WHOLEFILEFOLDERPATH. list
                                // drops the same path key.
                                File.Copy(FOLDERPATH + "/" + fi.Name, WHOLEFILEFOLDERPATH + "/" + fi.Name, true);
                                File.Delete(FOLDERPATH + "/" + fi.Name);
                                list.Remove(FOLDERPATH + "/" + fi.Name);
                            }
                        }
                    }
                    else if (FILENAMING == "3")
                    {
                        // Naming scheme "3": every file starting with alias and code, with no
                        // underscore required after the code, is treated as a company purchase
                        // file and validated as type CP against PURCHASE.
                        foreach (FileInfo fileinfo in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "*." + FILEEXTENSION))
                        {
                            flagCOMDN = validateINOTDNFile(FOLDERPATH, PURCHASE, fileinfo.Name, dtXMLCompanyPurchase, "CP");
                            if (flagCOMDN == true)
                            {
                                txtToDt.WriteToLogFile("MainForm_Load ", "Perfect COMPANY PURCHASE file");
                                pcount++;
                                // A passing file is counted and, for a DAY period, split by day.
                                // This scheme has no approval, differential or server check, and
                                // pcount is not read afterwards.
                                if (SPLITFILEPERIOD == "DAY")
                                    splitFileDaywiseNewNaming(FOLDERPATH, fileinfo.Name, validName, dtXMLCompanyPurchase, "CP");
                            }
                            // Every file in this scheme is moved to WHOLEFILEFOLDERPATH whether it
                            // passed or failed.
                            File.Copy(FOLDERPATH + "/" + fileinfo.Name, WHOLEFILEFOLDERPATH + "/" + fileinfo.Name, true);
                            File.Delete(FOLDERPATH + "/" + fileinfo.Name);
                            list.Remove(FOLDERPATH + "/" + fileinfo.Name);
                        }
                    }


                }
                catch (Exception e)
                {
                    // The log names the entry at position i of strArrFileSequence and the
                    // distributor code. Under scheme "3", i is still 0.
                    txtToDt.WriteToAppLogFile("importFiles " + strArrFileSequence[i] + " : " + DIST_ERPCODE + " ", e.Message);
                    // With alerts on, a monitoring record reports how many .txt files are directly
                    // in ReceivePath; subfolders are not counted. The project name is read from
                    // the ProjectForAlert app setting.
                    if (IsAlertSystem)
                    {
                        ProcessDML processDMLMonitoring = new ProcessDML();

                        DirectoryInfo ReceivedDirectoryInfo = new DirectoryInfo(ReceivePath);
                        int receiveFilesCount = ReceivedDirectoryInfo.GetFiles("*.txt").Length;
                        processDMLMonitoring.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log" + "/", logFile, "Info", "No. of files in Receive " + receiveFilesCount, "0", 0, "FileInspection_IFI", "", "", System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());
                    }
                }
            }
            finally
            {
                // Runs whether the import finished, failed, or the catch block itself threw, so
                // every call to importFiles ends by calling this handler with a null sender and
                // null arguments.
                OnApplicationExit(null, null);
            }
        }
    }
}
