/*
 * Reconciles each transaction file in the receive folder against three sources: matching
 * SPLITFILEINFO rows, same-day files in a backup folder whose path comes from SETTINGS, and rows
 * in that file type's transaction tables for the distributor and voucher date.
 * DaywiseTransactionCheck records each check as a boolean flag. The flag combination selects at
 * most one case, and that case hands its deletes or copies to ifiCommonClass. After each action, a
 * LogOf helper turns the returned status string into an info or error entry. The shared conn is
 * opened and closed around each query group, so it must be closed when the method is entered.
 */
using System;
using System.Data.Odbc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using CLImport;
using Ionic.Zip;
using Microsoft.Win32;
using MonitoringProcess;
using System.IO;
using System.Data;
using FileInspectionLibrary;

namespace FileInspection
{
   public partial class MainForm : Form
   {
       /// <summary>
       /// Processes files named TYPE_DIST_yyyyMMdd_HASH.ext, such as IN_123_yyyyMMdd_abc.txt. Only
       /// the types IN, DN and OT are acted on. The cleanup for one file runs before the next file
       /// is parsed. Any exception stops the rest of the scan.
       /// </summary>
       public void DaywiseTransactionCheck(string strReceiveFinalPath)
       {
           string strFullFileName = string.Empty;
           string strFileType = string.Empty;
           string strDistId = string.Empty;
           string strFileDate = string.Empty;
           string strFileHashCode = string.Empty;
           string strdistId = string.Empty;
           string backupTxtFilePath = string.Empty;
           string strFileDistId = string.Empty;
           // Gates the whole scan. It is cleared only when the backup folder read from SETTINGS
           // does not exist.
           bool dqFlag = true;
           // The per-file flags from here down are reset at the top of every qualifying file. A
           // result from one file therefore never carries into the next file's case choice.
           bool recordFlag = false;
           bool folderFileFlag = false;
           bool voucherDateFlag = false;
           bool hashCodeFlag = false;
           bool hashCodefileFlag = false;
           bool dqDeleteFlag = false;
           bool SpliteFileInfoEntryDQFlag = false;
           bool backupTxtFilePathDQ = false;
           bool copyFileDQFlag = false;
           try
           {
               // GenericError is used for info entries as well as errors; the second argument
               // carries the level.
               genericLogger.GenericError("DayWise Transaction check Started" , "Info", "DaywiseTransactionCheck()", null);
               //tinitialize backup txt path
               conn.Open();
               // Reads the backup folder path. If there is no row or the value is DBNull,
               // backupTxtFilePath stays empty, Directory.Exists returns false for it, and the
               // scan is skipped.
               OdbcCommand cmd1 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BACKUPTXTPATH'", conn);
               object outvalue1 = cmd1.ExecuteScalar();

               if (outvalue1 != null && outvalue1 != DBNull.Value)
               {
                   backupTxtFilePath = outvalue1.ToString();
               }
               conn.Close();

               //check that directory exist or not
               if (!Directory.Exists(backupTxtFilePath))
               {
                   // The scan is skipped, but the method still falls through and logs the end
                   // message.
                   dqFlag = false;
                   genericLogger.GenericError("Folder does not Exist :" + backupTxtFilePath, "Caution", "DaywiseTransactionCheck()", null);

                   genericLogger.GenericError("Settings does not Exist :" + backupTxtFilePath, "Caution", "DaywiseTransactionCheck()", null);
               }
               if (dqFlag)
               {
                   #region first fetch file from distributorTxt folder
                   DirectoryInfo d = new DirectoryInfo(backupTxtFilePath);

                  

                   // The backup folder listing is taken once, before the loop. Files deleted or
                   // copied while earlier receive files are handled are not reflected when later
                   // files are checked against this array.
                   FileInfo[] filesBackupTxtPath = d.GetFiles("*.*");

                   DirectoryInfo dRecFinalPAth = new DirectoryInfo(strReceiveFinalPath);
                   // GetFiles throws if strReceiveFinalPath does not exist. The outer catch
                   // handles it and nothing is processed.
                   FileInfo[] filesRecPathFinalPath = dRecFinalPAth.GetFiles("*.*");

                   foreach (FileInfo file in filesRecPathFinalPath)
                   {

                       // Skips schema.ini in any letter case. It also skips names with fewer than
                       // four underscore-separated parts, because indexes 0 to 3 are read below.
                       if (file.Name.ToString().ToUpper() != "SCHEMA.INI" && file.Name.Split('_').Length > 3)
                       {
                           // Resets every per-file flag, since each one is only ever set to true
                           // inside this iteration.
                           recordFlag = false;
                           folderFileFlag = false;
                           voucherDateFlag = false;
                           hashCodeFlag = false;
                           hashCodefileFlag = false;
                           dqDeleteFlag = false;
                           SpliteFileInfoEntryDQFlag = false;
                           backupTxtFilePathDQ = false;
                           copyFileDQFlag = false;

                           strFullFileName = file.Name.ToString();
                           string[] fileNameSplit = strFullFileName.Split('_');
                           strFileType = fileNameSplit[0];
                           strDistId = fileNameSplit[1];
                           strFileDate = fileNameSplit[2];

                           // The hash is the fourth part up to its first dot, so "abc.txt" gives
                           // "abc". Any dots inside the hash itself would cut it short.
                           strFileHashCode = fileNameSplit[3].Split('.')[0];

                           // This type test is case-sensitive, unlike the backup folder scan,
                           // which uppercases. A lowercase "in_..." receive file is ignored.
                           if (strFileType == "IN" || strFileType == "DN" || strFileType == "OT")
                           {
                               // Pads the distributor to 15 characters with zeros, so "123"
                               // becomes "000000000000123". The padded form is used in every query
                               // and table call. The unpadded strDistId is used for backup file
                               // names.
                               string strDistId1 = strDistId.PadLeft(15, '0');
                               // Turns yyyyMMdd into yyyy-MM-dd for the queries. A part that is
                               // not exactly eight digits in that form throws FormatException, and
                               // the outer catch then ends the whole run.
                               string stVCDate1 = DateTime.ParseExact(strFileDate, "yyyyMMdd", null).ToString("yyyy-MM-dd");

                               // check data is in split filetible
                               conn.Open();
                               DataTable dttxtFilePath = new DataTable();
                               // ODBC binds "?" placeholders by position, so the AddWithValue
                               // calls must stay in placeholder order: distributor, file type,
                               // date. The names given are not used for matching.
                               OdbcCommand cmdtxtFilePath = new OdbcCommand("SELECT * FROM SPLITFILEINFO WHERE DISTRIBUTOR = ? and FILETYPE = ? and\tDATE = ?", conn);
                               cmdtxtFilePath.Parameters.AddWithValue("@DISTRIBUTOR", strDistId1);
                               cmdtxtFilePath.Parameters.AddWithValue("@FILETYPE", strFileType);
                               cmdtxtFilePath.Parameters.AddWithValue("@DATE", stVCDate1);
                               OdbcDataAdapter odPath = new OdbcDataAdapter();
                               odPath.SelectCommand = cmdtxtFilePath;
                               odPath.Fill(dttxtFilePath);

                               // Any row for this distributor, type and date sets recordFlag,
                               // whether or not its hash matches the file.
                               if (dttxtFilePath.Rows.Count > 0)
                               {
                                   recordFlag = true;
                                   for (int rc = 0; rc < dttxtFilePath.Rows.Count; rc++)
                                   {
                                     
                                       // The four DQ flags are OR-ed over the rows visited.
                                       // Because the loop breaks at the first hash match, rows
                                       // after that match never contribute. Convert.ToBoolean
                                       // accepts "True"/"False" in any case; other text throws and
                                       // ends the run through the outer catch.
                                       if (!string.IsNullOrEmpty(dttxtFilePath.Rows[rc]["DQDeleteData"].ToString()) && Convert.ToBoolean(dttxtFilePath.Rows[rc]["DQDeleteData"].ToString()))
                                       {
                                           dqDeleteFlag = true;
                                       }
                                       if (!string.IsNullOrEmpty(dttxtFilePath.Rows[rc]["DQSpliteFileInfoEntry"].ToString()) && Convert.ToBoolean(dttxtFilePath.Rows[rc]["DQSpliteFileInfoEntry"].ToString()))
                                       {
                                           SpliteFileInfoEntryDQFlag = true;
                                       }
                                       if (!string.IsNullOrEmpty(dttxtFilePath.Rows[rc]["DQBackupTXTPathFile"].ToString()) && Convert.ToBoolean(dttxtFilePath.Rows[rc]["DQBackupTXTPathFile"].ToString()))
                                       {
                                           backupTxtFilePathDQ = true;
                                       }
                                       if (!string.IsNullOrEmpty(dttxtFilePath.Rows[rc]["DQCopyFileToBackupTxtPath"].ToString()) && Convert.ToBoolean(dttxtFilePath.Rows[rc]["DQCopyFileToBackupTxtPath"].ToString()))
                                       {
                                           copyFileDQFlag = true;
                                       }

                                       // A row with the same hash as the file sets hashCodeFlag
                                       // and stops the loop. hashCodeFlag can therefore only be
                                       // true when recordFlag is.
                                       if (dttxtFilePath.Rows[rc]["HASHCODE"].ToString() == strFileHashCode)
                                       {
                                           hashCodeFlag = true;
                                           break;
                                       }
                                   }
                               }
                               conn.Close();
                               #endregion
                               //  Check file is exist in backup txt folder or not 

                               strFileDistId = strFileType + "_" + strDistId + "_" + strFileDate;
                               string fileNameInBackupTxt = string.Empty;
                               string hashCodeInBackupTxt = string.Empty;
                               string fileType = string.Empty;

                               foreach (FileInfo fileInBackUp in filesBackupTxtPath)
                               {
                                   if (fileInBackUp.Name.ToString().ToUpper() != "SCHEMA.INI")
                                   {
                                       fileNameInBackupTxt = string.Empty;
                                       fileNameInBackupTxt = fileInBackUp.Name.ToString();
                                       string[] fileSplit = fileNameInBackupTxt.Split('_');

                                       // Uppercased here, so backup files of these types are
                                       // matched in any letter case.
                                       fileType = fileSplit[0].ToString().ToUpper();

                                       if (fileType == "IN" || fileType == "DN" || fileType == "OT")
                                       {
                                     
                                           // Backup files of these three types need at least four
                                           // underscore-separated parts. Otherwise the index
                                           // throws and the outer catch ends the run.
                                           hashCodeInBackupTxt = fileSplit[3].Split('.')[0];

                                           // folderFileFlag means at least one backup file exists
                                           // for this type, distributor and date.
                                           if (fileInBackUp.Name.ToString().StartsWith(strFileDistId))
                                           {
                                               folderFileFlag = true;
                                           }
                                           // hashCodefileFlag is set by any IN, DN or OT backup
                                           // file with this hash, even one for another distributor
                                           // or date. It is only consulted by the case 3 branches.
                                           if (hashCodeInBackupTxt == strFileHashCode)
                                           {
                                               hashCodefileFlag = true;
                                           }
                                       }
                                   }
                               }
                               // check Transactions are in tranbsaction table or not

                               conn.Open();
                               // Exactly one of the three count queries runs, chosen by type. A
                               // count above zero means transactions for this distributor and
                               // voucher date already exist in the main table or its Competition
                               // counterpart.
                               strdistId = string.Empty;
                               if (strFileType.ToString().ToUpper() == "IN")
                               {
                                   // UNION drops rows that are identical in both tables before
                                   // counting. Parameters bind by position: distributor, date,
                                   // then distributor and date again for the second SELECT.
                                   strdistId = " Select count(*) from (select * from Sales where DistributorId = ? and VoucherDate = ? UNION select * from CompetitionSALES where DistributorId = ? and VoucherDate = ?) as a ";
                                   cmd1 = new OdbcCommand(strdistId, conn);
                                   // A CommandTimeout of 0 means the command waits without a time
                                   // limit.
                                   cmd1.CommandTimeout = 0;
                                   cmd1.Parameters.AddWithValue("@DistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@VoucherDate", stVCDate1);
                                   cmd1.Parameters.AddWithValue("@CompetitionDistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@CompetitionVoucherDate", stVCDate1);
                                   object outvalue = cmd1.ExecuteScalar();
                                   // The count arrives as a scalar and is converted through its
                                   // string form before the comparison below.
                                   int rowcount = Convert.ToInt32(outvalue.ToString());
                                   if (outvalue != null && outvalue != DBNull.Value && rowcount > 0)
                                   {
                                       voucherDateFlag = true;
                                   }
                               }
                               if (strFileType.ToString().ToUpper() == "DN")
                               {
                                   strdistId = " Select count(*) from (select * from Purchases where DistributorId = ? and VoucherDate = ? UNION select * from CompetitionPurchases where DistributorId = ? and VoucherDate = ?) as a ";
                                   cmd1 = new OdbcCommand(strdistId, conn);
                                   cmd1.CommandTimeout = 0;
                                   cmd1.Parameters.AddWithValue("@DistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@VoucherDate", stVCDate1);
                                   cmd1.Parameters.AddWithValue("@CompetitionDistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@CompetitionVoucherDate", stVCDate1);
                                   object outvalue = cmd1.ExecuteScalar();
                                   int rowCount = Convert.ToInt32(outvalue.ToString());
                                   if (outvalue != null && outvalue != DBNull.Value && rowCount > 0)
                                   {
                                       voucherDateFlag = true;
                                   }
                               }
                               if (strFileType.ToString().ToUpper() == "OT")
                               {
                                   strdistId = " Select count(*) from (select * from OtherTransaction where DistributorId = ? and VoucherDate = ? UNION select * from competitionOtherTransaction where DistributorId = ? and VoucherDate = ?) as a ";
                                   cmd1 = new OdbcCommand(strdistId, conn);
                                   cmd1.CommandTimeout = 0;
                                   cmd1.Parameters.AddWithValue("@DistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@VoucherDate", stVCDate1);
                                   cmd1.Parameters.AddWithValue("@CompetitionDistributorId", strDistId1);
                                   cmd1.Parameters.AddWithValue("@CompetitionVoucherDate", stVCDate1);
                                   object outvalue = cmd1.ExecuteScalar();
                                   int rowcount = Convert.ToInt32(outvalue.ToString());
                                   if (outvalue != null && outvalue != DBNull.Value && rowcount > 0)
                                   {
                                       voucherDateFlag = true;
                                   }
                               }
                               conn.Close();

                               #region functionalities Call
                               // The first branch whose conditions hold wins, so order matters.
                               // For example, recordFlag false, folderFileFlag false and
                               // voucherDateFlag true selects case 1B, which deletes the day's
                               // transactions. Flag combinations not listed do nothing for the
                               // file.
                               if (!recordFlag && !hashCodeFlag && !folderFileFlag && voucherDateFlag)
                               {
                                   genericLogger.GenericError("Case 1B" , "Info", "DaywiseTransactionCheck()", null);
                                   // Takes the padded distributor and dashed date. The log helper
                                   // treats an empty return string as success and anything else as
                                   // an error.
                                   string str = ifiCommonClass.DelTransOfDistributor(strDistId1, strFileType, stVCDate1, conn, sqlConString);
                                   LogOfDelTransOfDistributor(str, strDistId1, strFileType, stVCDate1);
                               }
                               else if (!recordFlag && !hashCodeFlag && folderFileFlag && !voucherDateFlag)
                               {
                                   genericLogger.GenericError("Case 1E" , "Info", "DaywiseTransactionCheck()", null);
                                   // Case 1E: no split rows and no transactions, but a same-day
                                   // backup file exists. The hash is cleared first, so
                                   // DelFileFromFolder and its log receive an empty hash instead
                                   // of the receive file's.
                                   strFileHashCode = String.Empty;
                                   string strLogStatus = ifiCommonClass.DelFileFromFolder(strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);
                                   LogOfDelFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);
                               }
                               else if (recordFlag && hashCodeFlag && !folderFileFlag && !voucherDateFlag)
                               {
                                   genericLogger.GenericError("Case 2A" , "Info", "DaywiseTransactionCheck()", null);
                                   // Case 2A: a split row matches the hash, but there is neither a
                                   // backup file nor transactions. Only that row is removed,
                                   // identified by its hash.
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                               }
                               else if (recordFlag && hashCodeFlag && !folderFileFlag && voucherDateFlag && copyFileDQFlag)
                               {
                                   // Case 2B needs copyFileDQFlag. It copies the receive file into
                                   // the backup folder under the same name.
                                   genericLogger.GenericError("Case 2B" , "Info", "DaywiseTransactionCheck()", null);
                                   string strLogStatus = ifiCommonClass.CopyFileFromFolder(strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath, strReceiveFinalPath, strFullFileName);
                                   LogOfCopyFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath, strReceiveFinalPath,
                                       strFullFileName);
                                   // The row's copy flag is reset only when the copy reported
                                   // success. On a failed copy the row keeps its flag and can
                                   // select this case again on the next run.
                                   if (string.IsNullOrEmpty(strLogStatus))
                                   {
                                       // The ifiCommonClass calls receive conn and may leave it
                                       // open or closed, so the state is checked to avoid opening
                                       // an already open connection.
                                       if (conn.State == ConnectionState.Closed)
                                       {
                                           conn.Open();
                                       }
                                       strdistId = string.Empty;
                                       // Positional parameters again: distributor, file type,
                                       // date, hash. The update only targets the row whose hash
                                       // matched this file.
                                       strdistId = "update SPLITFILEINFO set  DQCopyFileToBackupTxtPath = 'False' where  distributor=? and FileType=?  and Date=? and Hashcode = ?";
                                       //update splitfile info table  
                                       cmd1 = new OdbcCommand(strdistId, conn);
                                       cmd1.Parameters.AddWithValue("@distributor", strDistId1);
                                       cmd1.Parameters.AddWithValue("@FileType", strFileType);
                                       cmd1.Parameters.AddWithValue("@Date", stVCDate1);
                                       cmd1.Parameters.AddWithValue("@Hashcode", strFileHashCode);
                                       cmd1.ExecuteNonQuery();
                                       conn.Close();

                                   }
                               }
                               else if (recordFlag && hashCodeFlag && !folderFileFlag && voucherDateFlag && SpliteFileInfoEntryDQFlag && dqDeleteFlag)
                               {
                                   // Case 2C: reached only when copyFileDQFlag is false, because
                                   // otherwise 2B would already have been taken. Deletes the
                                   // matching split row, then the day's transactions, but leaves
                                   // the backup file.
                                   genericLogger.GenericError("Case 2C" , "Info", "DaywiseTransactionCheck()", null);
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                   strLogStatus = ifiCommonClass.DelTransOfDistributor(strDistId1, strFileType, stVCDate1, conn, sqlConString);
                                   LogOfDelTransOfDistributor(strLogStatus, strDistId1, strFileType, stVCDate1);

                               }
                               else if (recordFlag && hashCodeFlag && folderFileFlag && voucherDateFlag && SpliteFileInfoEntryDQFlag && dqDeleteFlag &&
                                         backupTxtFilePathDQ)
                               {
                                   // Needs every flag including backupTxtFilePathDQ. Removes the
                                   // split row, the day's transactions, and the same-day backup
                                   // file. The backup delete is passed an empty hash, while the
                                   // split row delete uses the file's hash.
                                   genericLogger.GenericError("Case 2E or 2G", "Info", "DaywiseTransactionCheck()", null);
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                   strLogStatus = ifiCommonClass.DelTransOfDistributor(strDistId1, strFileType, stVCDate1, conn, sqlConString);
                                   LogOfDelTransOfDistributor(strLogStatus, strDistId1, strFileType, stVCDate1);
                                   strLogStatus = ifiCommonClass.DelFileFromFolder(strDistId, strFileType, strFileDate, "", backupTxtFilePath);
                                   LogOfDelFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, "", backupTxtFilePath);

                               }
                               else if (recordFlag && hashCodeFlag && folderFileFlag && !voucherDateFlag)
                               {
                                   // When the file's hash equals this fixed value, nothing is done
                                   // for the file in this case.
                                   if (strFileHashCode != "d41d8cd98f00b204e9800998ecf8427e")
                                   {
                                       // Case 2H: split row and backup file match, but there are
                                       // no transactions. Both the row and the backup file are
                                       // removed by hash.
                                       genericLogger.GenericError("Case 2H" , "Info", "DaywiseTransactionCheck()", null);
                                       string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                       LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                       strLogStatus = ifiCommonClass.DelFileFromFolder(strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);
                                       LogOfDelFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);


                                   }

                               }
                               else if (recordFlag && !hashCodeFlag && !folderFileFlag && !hashCodefileFlag && !voucherDateFlag)
                               {
                                   // Case 3A: split rows exist for the day, but none carries this
                                   // hash, no backup file exists for the day, none anywhere
                                   // carries the hash, and there are no transactions. The hash is
                                   // cleared, so the split rows are deleted with an empty hash
                                   // argument.
                                   genericLogger.GenericError("Case 3A", "Info", "DaywiseTransactionCheck()", null);
                                   strFileHashCode = String.Empty;
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                               }
                               else if (recordFlag && !hashCodeFlag && !folderFileFlag && !hashCodefileFlag && voucherDateFlag)
                               {
                                   // Case 3B: same as 3A but transactions exist, so those are
                                   // deleted too after the split rows.
                                   genericLogger.GenericError("Case 3B", "Info", "DaywiseTransactionCheck()", null);
                                   strFileHashCode = String.Empty;
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                   strLogStatus = ifiCommonClass.DelTransOfDistributor(strDistId1, strFileType, stVCDate1, conn, sqlConString);
                                   LogOfDelTransOfDistributor(strLogStatus, strDistId1, strFileType, stVCDate1);
                               }
                               else if (recordFlag && !hashCodeFlag && folderFileFlag && !hashCodefileFlag && voucherDateFlag && SpliteFileInfoEntryDQFlag && dqDeleteFlag &&
                                         backupTxtFilePathDQ)
                               {
                                   // Case 3D or 3F: every DQ flag is set and a same-day backup
                                   // file exists whose hash differs. Split rows, transactions and
                                   // the backup file are all removed, each with an empty hash.
                                   genericLogger.GenericError("Case 3D or 3F", "Info", "DaywiseTransactionCheck()", null);
                                   strFileHashCode = String.Empty;
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                   strLogStatus = ifiCommonClass.DelTransOfDistributor(strDistId1, strFileType, stVCDate1, conn, sqlConString);
                                   LogOfDelTransOfDistributor(strLogStatus, strDistId1, strFileType, stVCDate1);
                                   strLogStatus = ifiCommonClass.DelFileFromFolder(strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);
                                   LogOfDelFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);

                               }
                               else if (recordFlag && !hashCodeFlag && folderFileFlag && !hashCodefileFlag && !voucherDateFlag)
                               {
                                   // Case 3G: a same-day backup file exists but there are no
                                   // transactions. Split rows and the backup file are removed with
                                   // an empty hash.
                                   genericLogger.GenericError("Case 3G", "Info", "DaywiseTransactionCheck()", null);
                                   strFileHashCode = String.Empty;
                                   string strLogStatus = ifiCommonClass.DelFromSplitFileInfo(strDistId1, strFileType, stVCDate1, strFileHashCode, conn, ConString);
                                   LogOfDelFromSplitFileInfo(strLogStatus, strDistId1, strFileType, stVCDate1, strFileHashCode);
                                   strLogStatus = ifiCommonClass.DelFileFromFolder(strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);
                                   LogOfDelFileFromFolder(strLogStatus, strDistId, strFileType, strFileDate, strFileHashCode, backupTxtFilePath);

                               }
                               #endregion
                           }
                       }
                   }
               }
               // Also logged when the scan was skipped because the backup folder was missing.
               genericLogger.GenericError("DayWise Transaction check Ended" , "Info", "DaywiseTransactionCheck()", null);
           }
           catch (Exception ex)
           {
               // Logs with an empty message and the exception, then closes conn only if open.
               // Receive files not yet reached are left for a later call.
               genericLogger.GenericError("" , "Error", "DaywiseTransactionCheck()", ex);
               if (conn != null && conn.State == ConnectionState.Open)
                   conn.Close();
           }
       }

       /// <summary>
       /// Logs the outcome of CopyFileFromFolder. An empty status logs the source and destination
       /// paths joined with "/". Otherwise the status is read as "message.detail": the text before
       /// the first dot becomes the log message and the second part becomes the exception text.
       /// </summary>
       private void LogOfCopyFileFromFolder(string logStatus, string strFileDistId, string strFileType, string strFileDate, string strFileHashCode,
           string backupTxtFilePath, string strReceiveFinalPath, string strFullFileName)
       {
           try
           {
               if (string.IsNullOrEmpty(logStatus))
               {
                   genericLogger.GenericError("source file path " + strReceiveFinalPath + "/" + strFullFileName + " - Destination path - " + backupTxtFilePath + "/" + strFullFileName + ". DistributorId = '" + strFileDistId +
                                          "' AND FileType = '" + strFileType +
                                          "' AND Date = '" + strFileDate + "' AND HashCode = '" + strFileHashCode + "' ", "Info", "CopyFileFromFolder()", null);
               }
               else
               {
                   // With a status of "Copy failed.Access denied", the exception text is "Access
                   // denied" and the logged message starts with "Copy failed". A status without a
                   // dot makes index 1 throw, and the catch below handles it.
                   Exception ex = new Exception(logStatus.Split('.')[1].ToString());
                   genericLogger.GenericError(logStatus.Split('.')[0] + ". DistributorId = '" + strFileDistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + strFileDate + "' AND HashCode = '" + strFileHashCode + "'", "Error", "CopyFileFromFolder()", ex);
               }
           }
           catch (Exception ex)
           {
               // Logging failures are absorbed here so the caller's case handling continues with
               // the next file.
               genericLogger.GenericError("" , "Error", "LogOfCopyFileFromFolder()", ex);
           }
       }

       /// <summary>
       /// Logs the outcome of DelFromSplitFileInfo, using the same empty-means-success and
       /// "message.detail" status convention as the copy helper.
       /// </summary>
       private void LogOfDelFromSplitFileInfo(string logStatus, string strdistId, string strFileType, string fileNamedate, string strFileHashCode)
       {
           try
           {
               if (string.IsNullOrEmpty(logStatus))
               {
                   genericLogger.GenericError("Delete record from SPLITFILEINFO table. DistributorId = '" + strdistId +
                                          "' AND FileType = '" + strFileType +
                                          "' AND Date = '" + fileNamedate + "' AND HashCode = '" + strFileHashCode + "'",
                                      "Info", "DelFromSplitFileInfo()", null);
               }
               else
               {
                   // Only the text between the first and second dots becomes the exception
                   // message; anything after a second dot is dropped.
                   Exception ex = new Exception(logStatus.Split('.')[1].ToString());
                   genericLogger.GenericError(logStatus.Split('.')[0] + ". DistributorId = '" + strdistId + "' AND FileType = '" +
                                              strFileType + "' AND Date = '" + fileNamedate + "' AND HashCode = '" + strFileHashCode + "'",
                                      "Error", "DelFromSplitFileInfo()", ex);
               }
           }
           catch (Exception ex)
           {
               // Swallows its own errors, so a malformed status cannot stop
               // DaywiseTransactionCheck.
               genericLogger.GenericError("" , "Error", "LogOfDelFromSplitFileInfo()", ex);
           }
       }

       /// <summary>
       /// Logs the outcome of DelFileFromFolder. The caller passes the backup folder, not a file
       /// path, as strfullFilePath, and the success line reports that folder.
       /// </summary>
       private void LogOfDelFileFromFolder(string logStatus, string strFileDistId, string strFileType, string strFileDate, string strFileHashCode, string strfullFilePath)
       {
           try
           {
               if (string.IsNullOrEmpty(logStatus))
               {
                   genericLogger.GenericError("Delete file from path " + strfullFilePath + ". DistributorId = '" + strFileDistId +
                                          "' AND FileType = '" + strFileType +
                                          "' AND Date = '" + strFileDate + "' AND HashCode = '" + strFileHashCode + "'",
                                      "Info", "DelFileFromFolder()", null);
               }
               else
               {
                   // Same split rule: part 0 is the message and part 1 the exception text; a
                   // status with no dot falls to the catch below.
                   Exception ex = new Exception(logStatus.Split('.')[1].ToString());
                   genericLogger.GenericError(logStatus.Split('.')[0] + ". DistributorId = '" + strFileDistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + strFileDate + "' AND HashCode = '" + strFileHashCode + "'",
                                      "Error", "DelFileFromFolder()", ex);
               }
           }
           catch (Exception ex)
           {
               // Errors are logged under this helper's own name rather than DelFileFromFolder.
               genericLogger.GenericError("" , "Error", "LogOfDelFileFromFolder()", ex);
           }
       }

       /// <summary>
       /// Logs the outcome of DelTransOfDistributor. On success, the message names the main table
       /// for the file type. A type other than IN, DN or OT with an empty status logs nothing.
       /// </summary>
       private void LogOfDelTransOfDistributor(string logStatus, string strdistId, string strFileType, string fileNamedate)
       {
           try
           {
               if (string.IsNullOrEmpty(logStatus))
               {
                   // The success messages name only the main table, although the count queries
                   // also read the Competition tables.
                   if (strFileType.ToUpper() == "IN")
                       genericLogger.GenericError("Delete record from Sales table. DistributorId = '" + strdistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + fileNamedate + "'",
                                          "Info", "DelTransOfDistributor()", null);

                   if (strFileType.ToUpper() == "DN")
                       genericLogger.GenericError("Delete record from Purchase table. DistributorId = '" + strdistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + fileNamedate + "'",
                                          "Info", "DelTransOfDistributor()", null);

                   if (strFileType.ToUpper() == "OT")
                       genericLogger.GenericError("Delete record from OtherTransaction table. DistributorId = '" + strdistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + fileNamedate + "'",
                                          "Info", "DelTransOfDistributor()", null);
               }
               else
               {
                   // Failure entries are not type-specific; they use the same "message.detail"
                   // split as the other helpers.
                   Exception ex = new Exception(logStatus.Split('.')[1].ToString());
                   genericLogger.GenericError(logStatus.Split('.')[0] + ". DistributorId = '" + strdistId +
                                              "' AND FileType = '" + strFileType +
                                              "' AND Date = '" + fileNamedate + "'",
                                      "Error", "DelTransOfDistributor()", ex);
               }
           }
           catch (Exception ex)
           {
               // Keeps a logging failure from reaching the case chain in DaywiseTransactionCheck.
               genericLogger.GenericError("" , "Error", "LogOfDelTransOfDistributor()", ex);
           }
       }
   }
}
