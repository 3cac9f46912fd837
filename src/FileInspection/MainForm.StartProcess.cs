/*
 * Runs one unattended pass that inspects distributor data files dropped into configured folders.
 * For each distributor it decides whether the file set is complete and consistent, then imports,
 * rejects or parks the files before the application exits. startProcess first loads app.config
 * keys and a long list of SETTINGS rows into form fields, and checks that each configured folder,
 * table and procedure exists. Inspection starts only when everything is present and no other
 * instance is running. Shared fields such as DIST_ERPCODE, FILETYPE, FILEEXTENSION, TOTALFILES and
 * FOLDERPATH are overwritten for each distributor just before importFiles is called, so the order
 * of assignment matters. SERVER mode walks distributors from the database over two ODBC
 * connections, then the NONFWHCPATH folder, then sweeps leftover files and mails the collected
 * errors, while CLIENT mode inspects one distributor described by a DistSettings XML file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MonitoringProcess;

namespace FileInspection
{
    
    public partial class MainForm : Form
    {
        /// <summary>
        /// Performs the whole pass in one call and ends the process. The try path and the catch
        /// path both call Application.Exit, and the finally block calls OnApplicationExit on every
        /// way out, including when the catch block itself throws. Almost all state lives in form
        /// fields rather than locals. Values read in one phase (settings, the XML row, the last
        /// distributor's file settings) therefore stay visible in later phases unless a step resets
        /// them explicitly.
        /// </summary>
        public void startProcess()
        {
            // The form is hidden before any work starts, so the pass runs with no visible window;
            // nothing later in this method makes it visible again.
            this.Visible = false;
            // Holds the ERP code of the distributor most recently read by either distributor
            // query. It is used only in the catch block, so an exception can be tied to a
            // distributor. It is not updated by the NONFWHCPATH loop, so an error there reports
            // the last code from the earlier queries.
            string lastErpCode = "";
            try
            {
                // The numbered "Started" markers written along the method (0, 1, 2, 3) show in the
                // log how far the startup checks got before a failure or an early stop.
                txtToDt.WriteToLogFile("MainForm_Load ", "Started 0 ");
                // The AppSettings indexer returns null for a key missing from the config file, so
                // ToString throws NullReferenceException here. The outer catch then logs the
                // message and exits before any file is touched. The same holds for the
                // COMPANYALIAS, SQLiteConnectionString and DaywiseTransactionCheck keys read
                // below.
                ConString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                // ClientAlias from the config file only picks which settings XML to read and is
                // passed to the alert entry. File-name patterns are built from COMPANYALIAS
                // instead, which is loaded separately from the SETTINGS table and, in CLIENT mode,
                // from the XML.
                ClientAlias = System.Configuration.ConfigurationSettings.AppSettings["COMPANYALIAS"].ToString();
                strSQLiteConn = System.Configuration.ConfigurationSettings.AppSettings["SQLiteConnectionString"].ToString();
                // The running assembly's folder is the base for both XML files below.
                workingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Example: with ClientAlias "ABC" this becomes "ABC_Settings.xml" in the assembly
                // folder. That file is read only when the IFIToolEXEPath setting is empty.
                settingsFilePath = Path.Combine(workingDirectory, ClientAlias + "_Settings.xml");
                // distFilePath is used only by the CLIENT branch.
                distFilePath = Path.Combine(workingDirectory, "DistSettings.xml");
                txtToDt.WriteToAppLogFile("workingDirectory: ", workingDirectory);
                // BaseDirectory is only logged next to the assembly location, which helps when the
                // two folders differ.
                string filePath = AppDomain.CurrentDomain.BaseDirectory;
                txtToDt.WriteToAppLogFile("filePath: ", filePath);
                // Compared case-insensitively with "YES" after inspection; any other value,
                // including empty, skips DaywiseTransactionCheck.
                string DayCheck = System.Configuration.ConfigurationSettings.AppSettings["DaywiseTransactionCheck"].ToString();
                // With an empty connection string no SETTINGS row is read and no folder is checked
                // here, so every flag and path keeps the value it had before this method ran.
                if (ConString != "")
                {
                    // Database connection details
                    conn = new OdbcConnection(ConString);
                    // conn1 uses the same connection string as conn. The per-distributor queries
                    // run on conn1 while the distributor reader on conn is still open, because an
                    // OdbcConnection with an open data reader cannot run another command.
                    conn1 = new OdbcConnection(ConString);
                    txtToDt.WriteToLogFile("Without OLEDB startProcess latest ", " called ");
                    conn.Open();
                    // Reading Values from settings table
                    OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FIRSTSPLITIMP'", conn);
                    object result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // bool.Parse accepts only "True" or "False" in any case, with surrounding
                        // spaces allowed. Anything else, such as "1" or "yes", throws
                        // FormatException and ends the pass through the outer catch. The same
                        // applies to every bool.Parse of a setting below.
                        firstSplitImport = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "FIRSTSPLITIMP, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ApplyCutOffDateDiffImport'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // This setting is optional. A missing row forces the feature flag off and
                        // still lists the ID, but flagAllSettings is left alone, so the run is not
                        // blocked.
                        flagApplyCutOffDateDiff = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagApplyCutOffDateDiff = false;
                        strMissingSettings += "ApplyCutOffDateDiffImport, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IFIToolEXEPath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // IFIToolEXEPath is also the base for the settings XML location and for
                        // the "/Log/" folder passed to the monitoring entries.
                        IFIToolEXEPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IFIToolEXEPath, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LOGFILEMAILID'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // A non-empty value replaces the SMTP user ID as the recipient of the
                        // error mail for every distributor in SERVER mode.
                        emailIdFromSettings = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "LOGFILEMAILID, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ADUNKLimit'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // An empty NAME leaves intADUNKLimit at its previous value, and a
                        // non-numeric value makes int.Parse throw. Only a missing row or NULL
                        // counts as a missing setting. PRUNKLimit below follows the same rule.
                        if (result.ToString() != string.Empty)
                            intADUNKLimit = int.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ADUNKLimit, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PRUNKLimit'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (result.ToString() != string.Empty)
                            intPRUNKLimit = int.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PRUNKLimit, ";
                    }
                    // ImportPath is only checked for existence in this method. So are
                    // InspectedFilePath, PeriodRejectedDiffPath, PeriodRejectedOldPath,
                    // SAPLMAILERPATH, ReceiveFinalPath and MovedBlankFiles below.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTPATH'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        ImportPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IMPORTPATH, ";
                    }
                    // The folder check runs even when the setting was missing. Directory.Exists
                    // returns false for a null or empty path, so a missing path setting normally
                    // fails this check as well. Each failing path is appended after a comma, so
                    // two missing folders appear in the log as ",first,second".
                    if (!Directory.Exists(ImportPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + ImportPath;
                    }
                    // NONFWHCPATH is the second folder scanned in SERVER mode, after the
                    // database-driven loop. Its files are grouped by the ERP code taken from their
                    // names rather than by a distributor query.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'NONFWHCPATH'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        NONFWHCPATH = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "NONFWHCPATH, ";
                    }
                    if (!Directory.Exists(NONFWHCPATH))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + NONFWHCPATH;
                    }
                    // RECEIVEFOLDERPATH fills ReceivePath, the folder from which incomplete sets,
                    // surplus files and closing stock files are moved. The similarly named
                    // RECEIVEPATH setting below fills ReceiveFinalPath instead.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEFOLDERPATH'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        ReceivePath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "RECEIVEFOLDERPATH, ";
                    }
                    if (!Directory.Exists(ReceivePath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + ReceivePath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'InspectedFilePath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        InspectedFilePath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "InspectedFilePath, ";
                    }
                    if (!Directory.Exists(InspectedFilePath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + InspectedFilePath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedDiffPath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        PeriodRejectedDiffPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PeriodRejectedDiffPath, ";
                    }
                    if (!Directory.Exists(PeriodRejectedDiffPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + PeriodRejectedDiffPath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'PeriodRejectedOldPath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        PeriodRejectedOldPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "PeriodRejectedOldPath, ";
                    }
                    if (!Directory.Exists(PeriodRejectedOldPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + PeriodRejectedOldPath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RECEIVEPATH'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        ReceiveFinalPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "RECEIVEPATH, ";
                    }
                    if (!Directory.Exists(ReceiveFinalPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + ReceiveFinalPath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'SAPLMAILERPATH'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        SAPLMAILERPATH = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "SAPLMAILERPATH, ";
                    }
                    if (!Directory.Exists(SAPLMAILERPATH))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + SAPLMAILERPATH;
                    }
                    // The server date format is stored in strServerdateFormat and is not read
                    // again in this method.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'DateFormat'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        strServerdateFormat = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "DateFormat,";
                    }
                    // ApprovalRequired and IsDifferentialImport are stored but not read in this
                    // method; CLIENT mode overwrites IsDifferentialImport with true.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'ApprovalRequired'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        IsApprovalRequired = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "ApprovalRequired, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IsDifferentialImport'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        IsDifferentialImport = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IsDifferentialImport, ";
                    }
                    // RejectedFilePath receives every file of a distributor whose DATERANGE header
                    // lines disagree.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'RejectedFilePath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        RejectedFilePath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "RejectedFilePath, ";
                    }
                    if (!Directory.Exists(RejectedFilePath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + RejectedFilePath;
                    }
                    // strCMP_PRIMARYFILE is handled as an extra ERP code. Matching files add it to
                    // the ERP list, and the distributor queries add a row for it with a fixed
                    // distributor id, so it goes through the same inspection as a real
                    // distributor.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CMP_PRIMARYFILE'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        strCMP_PRIMARYFILE = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "CMP_PRIMARYFILE, ";
                    }
                    // Compared with "TRUE" ignoring case at the end of the pass; it decides
                    // whether prInsertRejectedEntriesInFWHC is run.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'CALLREJECTEDFILEMAILPROC'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        CALLREJECTEDFILEMAILPROC = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "CALLREJECTEDFILEMAILPROC, ";
                    }
                    // Schema objects are checked by counting catalog rows, and a count of zero
                    // marks the object as missing. COUNT(*) returns one row even when nothing
                    // matches, so the null branch is not reached for these queries.
                    cmd = new OdbcCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = 'FileTypeMaster'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (int.Parse(result.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings += "Table:FileTypeMaster, ";
                        }
                    }
                    // DistributorFileTypeSettings is required because both distributor queries and
                    // both file-settings queries join it.
                    cmd = new OdbcCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = 'DistributorFileTypeSettings'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (int.Parse(result.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings += "Table:DistributorFileTypeSettings, ";
                        }
                    }
                    // FileWiseHashCode and SPLITFILEINFO are only required to exist here; this
                    // method does not query them.
                    cmd = new OdbcCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = 'FileWiseHashCode'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (int.Parse(result.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings += "Table:FileWiseHashCode, ";
                        }
                    }
                    cmd = new OdbcCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_NAME = 'SPLITFILEINFO'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (int.Parse(result.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings += "Table:SPLITFILEINFO, ";
                        }
                    }
                    // sys.procedures, like sys.objects and OBJECT_ID used at the end, is a SQL
                    // Server catalog feature, so these checks need SQL Server behind the ODBC
                    // driver.
                    cmd = new OdbcCommand("select COUNT(*) from sys.procedures where NAME='prUpdateFileImportApproval'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        if (int.Parse(result.ToString()) == 0)
                        {
                            flagAllSettings = false;
                            strMissingSettings += "Proceudre:prUpdateFileImportApproval, ";
                        }
                    }
                    // Unlike the other settings, a missing COMPANYALIAS row is neither flagged nor
                    // blocking. COMPANYALIAS keeps its prior value and is the prefix of every
                    // file-name pattern below, e.g. "ABC_*_*.*".
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        COMPANYALIAS = result.ToString();
                    }

                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IsTemplateImporting'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // When true, template files are moved out of the input folder before ERP
                        // codes are collected, so they never reach the distributor loop.
                        IsTemplateImporting = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IsTemplateImporting, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'InactiveDistributors'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // When true, inactive distributors pass through the main query. When
                        // false, the main query keeps only IsActive='true' rows, and a second
                        // query later moves inactive distributors' files to
                        // InactiveDistributorPath.
                        InactiveDistributors = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "InactiveDistributors, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'TemplateImportPath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        TemplateImportPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "TemplateImportPath, ";
                    }
                    if (!Directory.Exists(TemplateImportPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + TemplateImportPath;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'InactiveDistributorPath'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        InactiveDistributorPath = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "InactiveDistributorPath, ";
                    }
                    if (!Directory.Exists(InactiveDistributorPath))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + InactiveDistributorPath;
                    }
                    // MovedReceiveIncompleteSets, MovedClosingStockFiles and MovedOtherFiles below
                    // are destinations for files that were not imported. They receive incomplete
                    // sets, closing stock files, and whatever is still pending at the end of
                    // SERVER mode.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'MovedReceiveIncompleteSets'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        MovedReceiveIncompleteSets = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "MovedReceiveIncompleteSets, ";
                    }
                    if (!Directory.Exists(MovedReceiveIncompleteSets))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + MovedReceiveIncompleteSets;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'MovedClosingStockFiles'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        MovedClosingStockFiles = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "MovedClosingStockFiles, ";
                    }
                    if (!Directory.Exists(MovedClosingStockFiles))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + MovedClosingStockFiles;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'MovedOtherFiles'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        MovedOtherFiles = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "MovedOtherFiles, ";
                    }
                    if (!Directory.Exists(MovedOtherFiles))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + MovedOtherFiles;
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'MovedBlankFiles'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        MovedBlankFiles = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "MovedBlankFiles, ";
                    }
                    if (!Directory.Exists(MovedBlankFiles))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + MovedBlankFiles;
                    }
                    // When true, each distributor's files are zipped into MailUploadedData by Zip
                    // before importFiles is called on the main folder. The NONFWHCPATH loop
                    // imports without this step.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IsCreateZipForMailData'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        IsCreateZipForMailData = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IsCreateZipForMailData, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IsCustomerLinkWithoutLocation'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        IsCustomerLinkWithoutLocation = bool.Parse(result.ToString());
                        // The value is also copied onto txtToDt, so that object holds the same
                        // setting as the form.
                        txtToDt.IsCustomerLinkWithoutLocation = IsCustomerLinkWithoutLocation;
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IsCustomerLinkWithoutLocation, ";
                    }
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'MailUploadedData'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        MailUploadedData = result.ToString();
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "MailUploadedData, ";
                    }
                    if (!Directory.Exists(MailUploadedData))
                    {
                        flagAllFoldersExist = false;
                        strMissingFolders = strMissingFolders + "," + MailUploadedData;
                    }

                    // Decides whether start, alert, end and receive-count entries are written
                    // through ProcessDML to the SQLite connection named in the config file.
                    cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IsAlertSystem'", conn);
                    result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        IsAlertSystem = bool.Parse(result.ToString());
                    }
                    else
                    {
                        flagAllSettings = false;
                        strMissingSettings += "IsAlertSystem, ";
                    }

                    // conn is closed after the settings reads; SERVER mode reopens it before
                    // querying distributors.
                    conn.Close();
                }
                txtToDt.WriteToLogFile("MainForm_Load ", "Started 1 ");

                //Checking if application is already running
                if (RunningInstance() == null)
                {
                    // A non-null result from RunningInstance sends control to the final else,
                    // which logs and requests exit without touching any folder.
                    txtToDt.WriteToLogFile("MainForm_Load ", "Started 2");

                    //If Instance not already running (to prevent folder access error)
                    if (flagAllFoldersExist && flagAllSettings)
                    {
                        txtToDt.WriteToLogFile("MainForm_Load ", "Started 3");

                        // On this path only splitFileDaywiseFromDBaseFirstTime runs: the XML is
                        // not read and no folder is scanned. IMPORTAT is not assigned here, so the
                        // SERVER-only block near the end depends on whatever IMPORTAT already
                        // held.
                        if (firstSplitImport)
                        {
                            splitFileDaywiseFromDBaseFirstTime();
                        }
                        else
                        {
                            //Reading Settings XML
                            if (IFIToolEXEPath != "")
                                dsXML.ReadXml(IFIToolEXEPath + "/" + ClientAlias + "_Settings.xml");
                            else
                            dsXML.ReadXml(settingsFilePath);
                            // The XML comes from IFIToolEXEPath + "/" + ClientAlias +
                            // "_Settings.xml", or from settingsFilePath when that setting is
                            // empty. The table indexer returns null for a name the XML lacks.
                            // dtXML must exist because its first row is read at once, while the
                            // other tables are only stored.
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

                            //Assigning Settings Values
                            IMPORTAT = dtXML.Rows[0]["IMPORTAT"].ToString();
                            // All XML settings come from row 0 of the Settings table. An empty
                            // table throws IndexOutOfRangeException, and a missing column throws
                            // ArgumentException; both end the pass through the outer catch.
                            FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();
                            VERIFIEDFOLDERPATH = dtXML.Rows[0]["VERIFIEDFOLDERPATH"].ToString();
                            COLUMNSEPARATOR = dtXML.Rows[0]["COLUMNSEPARATOR"].ToString();
                            FIELDSEPARATOR = dtXML.Rows[0]["FIELDSEPARATOR"].ToString();
                            FOLDERPATH = dtXML.Rows[0]["FOLDERPATH"].ToString();
                            POSTFIXTIMESTAMP = dtXML.Rows[0]["POSTFIXTIMESTAMP"].ToString();
                            // An empty value defaults to "YES", so rejected copies get a timestamp
                            // suffix unless the XML says otherwise.
                            if (POSTFIXTIMESTAMP == "")
                                POSTFIXTIMESTAMP = "YES";
                            // di points at FOLDERPATH for the database loop. It is switched to
                            // NONFWHCPATH before the second SERVER loop and, in CLIENT mode, to
                            // the DistSettings folder when one is given.
                            di = new DirectoryInfo(FOLDERPATH);

                            // fileList is a snapshot of every top-level file in FOLDERPATH, taken
                            // before anything is moved or imported.
                            fileList = System.IO.Directory.GetFiles(FOLDERPATH, "*.*", System.IO.SearchOption.TopDirectoryOnly);
                            // list tracks files not yet dealt with. Each step that moves a file
                            // removes its path, and whatever remains at the end of SERVER mode is
                            // moved to MovedOtherFiles. Removal compares strings exactly, and
                            // List.Remove does nothing when no entry matches.
                            list = new List<string>(fileList);

                            //Move Template files to specified folder
                            if (IsTemplateImporting)
                            {
                                // Matches names such as "ABC_D01_TEMPLATE2.txt" for alias ABC.
                                // Copy with overwrite followed by Delete acts as a move that
                                // replaces any same-named file in TemplateImportPath.
                                foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_*_TEMPLATE*.txt"))
                                {
                                    File.Copy(FOLDERPATH + "/" + fi.Name, TemplateImportPath + "/" + fi.Name, true);
                                    File.Delete(FOLDERPATH + "/" + fi.Name);
                                    list.Remove(FOLDERPATH + "/" + fi.Name);
                                }
                            }

                            string fileName, ERPCODE;
                            //Read Main folder Files
                            fileName = "";
                            // Collects each distinct ERP code from names shaped
                            // COMPANYALIAS_code_rest into fileName as a quoted SQL list. For
                            // "ABC_D01_SALES.txt" the text after the first '_' is "D01_SALES.txt",
                            // and the text before its last '_' is "D01", giving "[D01]". The
                            // brackets make Contains test whole codes, so "D01" is still added
                            // when "D012" is listed. Single quotes are doubled, so X'Y becomes
                            // 'X''Y'.
                            foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_*_*.*"))
                            {
                                ERPCODE = fi.Name.Substring(fi.Name.IndexOf('_') + 1);
                                ERPCODE = "[" + ERPCODE.Substring(0, ERPCODE.LastIndexOf('_')).Replace("'", "''") + "]";
                                if (!fileName.Contains(ERPCODE))
                                {
                                    fileName = fileName + "'" + ERPCODE + "',";
                                }
                            }
                            // After duplicates are excluded the brackets are stripped, e.g.
                            // "'[D01]','[D02]'," becomes "'D01','D02',".
                            fileName = fileName.Replace("[", "");
                            fileName = fileName.Replace("]", "");

                            // The primary-file code is appended once for each file whose name
                            // starts with COMPANYALIAS_strCMP_PRIMARYFILE, so it may be listed
                            // several times. Repeated values in an SQL IN list do not change the
                            // result.
                            foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_" + strCMP_PRIMARYFILE + "*.*"))
                            {
                                fileName = fileName + "'" + strCMP_PRIMARYFILE + "',";
                            }
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                // Only the trailing comma is removed. When no file matched,
                                // fileName stays empty and the database loop is skipped with a log
                                // line.
                                fileName = fileName.Substring(0, fileName.Length - 1);
                            }

                            // totalCases counts distributors whose file set passed the count
                            // checks across both SERVER loops; it is only written to the log.
                            int totalCases = 0;
                            string strSql;
                            OdbcCommand odbcCommand1Comm;
                            OdbcCommand odbcCommand2Comm;
                            // IMPORTAT from the XML chooses the mode. A value other than "SERVER"
                            // or "CLIENT" skips inspection and goes straight to the closing steps.
                            if (IMPORTAT == "SERVER")
                            {
                                conn1.Open();
                                // IMPORTINGPROCESS must read "0" for inspection to start. The same
                                // row is read again before each distributor, so a change made
                                // during the pass stops it. A missing row leaves
                                // strIMPORTINGPROCESS at its previous value.
                                OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn1);
                                object result = cmd.ExecuteScalar();
                                if (result != null && result != DBNull.Value)
                                {
                                    strIMPORTINGPROCESS = result.ToString();
                                }
                                conn1.Close();
                                if (strIMPORTINGPROCESS == "0")
                                {
                                    ProcessDML objProcessDML = new ProcessDML();
                                    // Only EndTime is set on this entity, just before
                                    // executeUpdateNonQuery at the end of the database phase.
                                    ProcessEntity objProcessEntityForUpdation = new ProcessEntity();

                                    txtToDt.WriteToLogFile("MainForm_Load ", "Started");

                                    if (IsAlertSystem)
                                    {
                                        // The ProjectForAlert key must exist in the config file
                                        // whenever IsAlertSystem is on; otherwise ToString throws
                                        // and the outer catch ends the pass.
                                        objProcessDML.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log/", logFile, "Info", "Started", "0", 0, "FileInspection_IFI", "", "", System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());
                                    }

                                    // Without a connection string, the database loop and the
                                    // NONFWHCPATH loop are skipped. The closing-stock move,
                                    // leftover sweep and mail at the end of SERVER mode still run.
                                    if (ConString != "")
                                    {
                                        if (IsAlertSystem)
                                        {
                                            txtToDt.WriteToLogFile("MainForm_Load ", "AlertSystem ON");
                                            // EstimatedTimeStartSpan is parsed with Double.Parse
                                            // using the current culture; a missing or non-numeric
                                            // value throws.
                                            objProcessDML.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log/", logFile, "Alert", "", "", Double.Parse(System.Configuration.ConfigurationSettings.AppSettings["EstimatedTimeStartSpan"].ToString()), "FileInspection_IFI", FOLDERPATH, ClientAlias, System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());

                                        }
                                        else
                                            txtToDt.WriteToLogFile("MainForm_Load ", "AlertSystem OFF");

                                        txtToDt.WriteToLogFile("MainForm_Load ", "Inspection Started");

                                        if (fileName != "")
                                        {
                                            // Both connections are opened here and stay open
                                            // through both loops. conn is closed near the end of
                                            // the method, and conn1 is reopened if needed for the
                                            // rejected-mail procedure.
                                            conn1.Open();
                                            conn.Open();

                                            //GET THE DISTRIBUTORID BASED ON ERPCODE
                                            strSql = "select pdistributor.distributorid,erpcode,distributor from pdistributor,DistributorFileTypeSettings  where  DistributorFileTypeSettings.distributorid= pdistributor.distributorid  ";
                                            if (flagApplyCutOffDateDiff)
                                                strSql += " and DistributorFileTypeSettings.IsDifferentialImport = 'true' ";
                                            if (!InactiveDistributors)
                                                strSql += " and  pdistributor.IsActive='true' ";
                                            strSql = strSql +
                                                " and pdistributor.ERPCode in (" + fileName + ")";
                                            strSql = strSql +
                                                " union " +
                                                "select '000000000000000' ,'" + strCMP_PRIMARYFILE + "','" + strCMP_PRIMARYFILE + "' from pdistributor,DistributorFileTypeSettings " +
                                                " where DistributorFileTypeSettings.distributorid='000000000000000' " +
                                                " order by pdistributor.distributorid";
                                            // This reader stays open on conn for the whole loop,
                                            // which is why every query inside the loop runs on
                                            // conn1.
                                            odbcCommand1Comm = new OdbcCommand(strSql, conn); OdbcDataReader odbcDataReader1 = odbcCommand1Comm.ExecuteReader();

                                            while (odbcDataReader1.Read())
                                            {
                                                //CHECK IMPORTING PROCESS RUNNING OR NOT
                                                cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn1);
                                                // Any value other than "0" makes the else branch
                                                // below log, request exit and leave this loop.
                                                result = cmd.ExecuteScalar();
                                                if (result != null && result != DBNull.Value)
                                                {
                                                    strIMPORTINGPROCESS = result.ToString();
                                                }

                                                if (strIMPORTINGPROCESS == "0")
                                                {
                                                    // Per-distributor state is reset so flags from the
                                                    // previous distributor do not carry into this one.
                                                    isNonFWHCImportStart = false;
                                                    strDiffCutOffDate = "";
                                                    returnPeriodFlag = true;
                                                    isDiffImportDist = false;
                                                    isFileForDiff = false;
                                                    isFileForOld = false;
                                                    // These three fields feed the log lines, mail lines
                                                    // and file patterns below, and are left set for
                                                    // whatever runs after the loop.
                                                    distName = odbcDataReader1["distributor"].ToString();
                                                    DIST_ERPCODE = odbcDataReader1["erpcode"].ToString();
                                                    lastErpCode = DIST_ERPCODE;
                                                    // Parsing strips leading zeros, so "000000000000012"
                                                    // becomes "12". The file-settings query pads it back
                                                    // to fifteen characters, and validName pads it to
                                                    // two, giving "12", or "05" for id 5. An id that is
                                                    // not a number or exceeds the int range throws.
                                                    DIST_ID = int.Parse(odbcDataReader1["distributorid"].ToString()).ToString();

                                                    // The XML defaults are reloaded for each distributor
                                                    // because the previous distributor's database row
                                                    // overwrote TOTALFILES and FILENAMING.
                                                    VERIFIEDFOLDERPATH = dtXML.Rows[0]["VERIFIEDFOLDERPATH"].ToString();
                                                    TOTALFILES = dtXML.Rows[0]["TOTALFILES"].ToString();
                                                    FILENAMING = dtXML.Rows[0]["FILENAMING"].ToString();
                                                    CHECKFILESEQUENCE = dtXML.Rows[0]["CHECKFILESEQUENCE"].ToString();

                                                    //GET FILE TYPE BASED ON ERPCODE FROM DISTRIBUTORFILETYPESETTINGS TABLE
                                                    odbcCommand2Comm = new OdbcCommand("select FileSequence,NamingConvension,NoOfFiles, a.controlid as FileType, b.ControlId as FileExtension,DateFormat,DiffCutOffDate,IsDifferentialImport from DistributorFileTypeSettings, FileTypemaster a, FileTypeMaster b where  a.id=DistributorFileTypeSettings.filetype and b.id=DistributorFileTypeSettings.FileExtension and distributorid ='" + DIST_ID.PadLeft(15, '0') + "'", conn1);
                                                    OdbcDataReader odbcDataReader2 = odbcCommand2Comm.ExecuteReader();

                                                    while (odbcDataReader2.Read())
                                                    {

                                                        TOTALFILES = odbcDataReader2["NoOfFiles"].ToString();
                                                        FILENAMING = odbcDataReader2["NamingConvension"].ToString();
                                                        // An empty DiffCutOffDate keeps the "" set at the
                                                        // start of this distributor. A non-empty
                                                        // IsDifferentialImport must be text that bool.Parse
                                                        // accepts.
                                                        if (odbcDataReader2["DiffCutOffDate"].ToString() != "")
                                                            strDiffCutOffDate = odbcDataReader2["DiffCutOffDate"].ToString();
                                                        if (odbcDataReader2["IsDifferentialImport"].ToString() != "")
                                                            isDiffImportDist = bool.Parse(odbcDataReader2["IsDifferentialImport"].ToString());
                                                        CHECKFILESEQUENCEDIST = odbcDataReader2["FileSequence"].ToString();
                                                        // DISTDATEFORMAT and strDistDateFormat receive the
                                                        // same column, so both fields hold this
                                                        // distributor's date format.
                                                        FILETYPE = odbcDataReader2["FileType"].ToString();
                                                        FILEEXTENSION = odbcDataReader2["FileExtension"].ToString();
                                                        DISTDATEFORMAT = odbcDataReader2["DateFormat"].ToString();
                                                        strDistDateFormat = odbcDataReader2["DateFormat"].ToString();
                                                    }

                                                    //IF FILE TYPE NOT SET IN  SERVER THEN DONT INSPECT
                                                    if (FILETYPE != "" && FILETYPE != null && FILETYPE != "UNKNOWN")
                                                    {
                                                        // These XML values are read only for distributors
                                                        // that have a file type. The last distributor to
                                                        // reach here decides the mail flag, server and
                                                        // recipient used at the end of the pass.
                                                        CHECKBYPRODUCT = dtXML.Rows[0]["CHECKBYPRODUCT"].ToString();
                                                        DATEPERIOD = dtXML.Rows[0]["DATEPERIOD"].ToString();

                                                        SENDMAILFLAG = dtXML.Rows[0]["SENDMAILFLAG"].ToString();
                                                        SMTPSERVER = dtXML.Rows[0]["SMTPSERVER"].ToString();
                                                        SMTPSERVERPORT = dtXML.Rows[0]["SMTPSERVERPORT"].ToString();
                                                        SMTPUSERID = dtXML.Rows[0]["SMTPUSERID"].ToString();
                                                        SMTPPWD = dtXML.Rows[0]["SMTPPASSWORD"].ToString();
                                                        if (emailIdFromSettings != "")
                                                            TOEMAILID = emailIdFromSettings;
                                                        else
                                                            TOEMAILID = SMTPUSERID;
                                                        YEAREXTENSION = dtXML.Rows[0]["YEAREXTENSION"].ToString();
                                                        SPLITFILEPERIOD = dtXML.Rows[0]["SPLITFILEPERIOD"].ToString();
                                                        FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();
                                                        WHOLEFILEFOLDERPATH = dtXML.Rows[0]["WHOLEFILEFOLDERPATH"].ToString();
                                                        DUPLICATEVOUCHERCHECK = dtXML.Rows[0]["DUPLICATEVOUCHERCHECK"].ToString();
                                                        POSTDATECHECK = dtXML.Rows[0]["POSTDATECHECK"].ToString();

                                                        //CHECKING FYSTART DATE
                                                        DateTime fyStartDate;
                                                        fyStartDate = new DateTime();

                                                        // A missing or unparseable financial-year start ends
                                                        // the whole distributor loop through break, not just
                                                        // this distributor, so the remaining distributors
                                                        // are not inspected in this pass. TryParse uses the
                                                        // current culture, and the parsed date is not used
                                                        // further in this method.
                                                        if (FINYEARMONTH != "")
                                                        {
                                                            if (!DateTime.TryParse(FINYEARMONTH, out fyStartDate))
                                                            {
                                                                txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not valid ");
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not provided ");
                                                            break;
                                                        }

                                                        // Example: "PRODUCT,RETAILER,SALES,CLOSINGSTOCK"
                                                        // splits into four names. strArrFileSequence comes
                                                        // from the XML and strArrFileSequenceDist from this
                                                        // distributor's database row; the checks below use
                                                        // them in different places.
                                                        strArrValidDates = DATEPERIOD.Split(new char[] { '-' });
                                                        strArrFileSequence = CHECKFILESEQUENCE.Split(new char[] { ',' });
                                                        strArrFileSequenceDist = CHECKFILESEQUENCEDIST.Split(new char[] { ',' });
                                                        validName = DIST_ID.PadLeft(2, '0');

                                                        txtToDt.WriteToLogFile(" ", " ");
                                                        txtToDt.WriteToLogFile("MainForm_Load ", distName + " : " + DIST_ERPCODE + " Inspection Started");

                                                        // The verified folder is created on demand;
                                                        // Directory.CreateDirectory also creates any missing
                                                        // parent folders.
                                                        if (!Directory.Exists(VERIFIEDFOLDERPATH))
                                                        {
                                                            System.IO.Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                                                        }

                                                        // Counts files by naming convention. "1" uses ?
                                                        // wildcards: with id 7, YEAREXTENSION "X" and
                                                        // extension "txt" the pattern is "??07X??.txt". "2"
                                                        // sums exact matches for each XML sequence name,
                                                        // e.g. "ABC_D01_SALES.txt". "3" counts every file
                                                        // starting with COMPANYALIAS_code that has the
                                                        // extension. Any other value leaves noOfFiles
                                                        // unchanged.
                                                        if (FILENAMING == "1")
                                                        {
                                                            noOfFiles = di.GetFiles("??" + int.Parse(DIST_ID).ToString().PadLeft(2, '0').ToString() + YEAREXTENSION + "??." + FILEEXTENSION).Length;
                                                        }
                                                        else if (FILENAMING == "2")
                                                        {
                                                            noOfFiles = 0;
                                                            for (int i = 0; i < strArrFileSequence.Length; i++)
                                                            {
                                                                noOfFiles = noOfFiles + di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[i] + "." + FILEEXTENSION).Length;
                                                            }
                                                        }
                                                        else if (FILENAMING == "3")
                                                        {
                                                            noOfFiles = di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "*." + FILEEXTENSION).Length;
                                                        }
                                                        // TOTALFILES comes from the database row or the XML
                                                        // default; Convert.ToInt32 throws on empty or
                                                        // non-numeric text.
                                                        if (noOfFiles == Convert.ToInt32(TOTALFILES))
                                                        {
                                                            // Under convention "2" the set is recounted against
                                                            // the distributor's own sequence. Example: the XML
                                                            // has PRODUCT,RETAILER,SALES, the distributor has
                                                            // PRODUCT,SALES,PURCHASE, TOTALFILES is 3, and
                                                            // PRODUCT, RETAILER and SALES files exist. The first
                                                            // count is 3, but the recount finds only PRODUCT and
                                                            // SALES, 2, so control goes to the "required files
                                                            // missing" branch.
                                                            if (FILENAMING == "2")
                                                            {
                                                                noOfFiles = 0;
                                                                for (int i = 0; i < strArrFileSequenceDist.Length; i++)
                                                                {
                                                                    noOfFiles = noOfFiles + di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i] + "." + FILEEXTENSION).Length;
                                                                }
                                                            }
                                                            if (noOfFiles == Convert.ToInt32(TOTALFILES))
                                                            {
                                                                totalCases += 1;
                                                                txtToDt.WriteToLogFile("startprocess ", "Dist loop " + totalCases);
                                                                //Finding all the filetype EXCLUDING PRODUCT, STOCK, RETAILER
                                                                string dateRangeCheckFileType = CHECKFILESEQUENCEDIST.Replace("PRODUCT,RETAILER,", "");
                                                                // Only the exact substrings "PRODUCT,RETAILER," and
                                                                // ",CLOSINGSTOCK" are removed, so order matters.
                                                                // "PRODUCT,RETAILER,SALES,PURCHASE,CLOSINGSTOCK"
                                                                // becomes ["SALES","PURCHASE"], while
                                                                // "RETAILER,PRODUCT,SALES" is left unchanged.
                                                                dateRangeCheckFileType = dateRangeCheckFileType.Replace(",CLOSINGSTOCK", "");
                                                                string[] dateRangeFileType = dateRangeCheckFileType.Split(new char[] { ',' });
                                                                //Daterange check for all the filetyes except product and stock
                                                                string[] dateRange = new string[dateRangeFileType.Length];
                                                                // dateRange has one slot per remaining type. Each
                                                                // pattern below has no wildcard and names one file,
                                                                // so dateRangeIndex normally stays within that
                                                                // length.
                                                                int dateRangeIndex = 0;
                                                                for (int i = 0; i < dateRangeFileType.Length; i++)
                                                                {
                                                                    foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + dateRangeFileType[i] + "." + FILEEXTENSION))
                                                                    {
                                                                        string[] containsText = File.ReadAllLines(fi1.FullName);
                                                                        if (containsText.Length != 0)
                                                                        {
                                                                            // A header is recorded only when the first line
                                                                            // contains "DATERANGE" and the file name contains
                                                                            // SALE, PURCHASE or ADJUSTMENT; "SALE" also matches
                                                                            // "SALES". Empty files and files without the marker
                                                                            // add nothing.
                                                                            if (containsText[0].Contains("DATERANGE"))
                                                                            {
                                                                                if (fi1.Name.Contains("SALE") || fi1.Name.Contains("PURCHASE") || fi1.Name.Contains("ADJUSTMENT"))
                                                                                {
                                                                                    dateRange[dateRangeIndex++] = containsText[0];
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // With fewer than two headers there is nothing to
                                                                // compare, and the else branch imports the set
                                                                // directly.
                                                                if (dateRangeIndex > 1)
                                                                {
                                                                    bool dateRangeCheck = true;
                                                                    // Adjacent headers are compared as whole strings, so
                                                                    // one differing character, trailing spaces included,
                                                                    // fails the check. Headers A, A, B give true and
                                                                    // then false, and the result stays false.
                                                                    for (int i = 0; i < dateRangeIndex - 1; i++)
                                                                    {
                                                                        if (dateRange[i] != dateRange[i + 1])
                                                                        {
                                                                            dateRangeCheck = false;
                                                                        }
                                                                    }
                                                                    if (dateRangeCheck)
                                                                    {
                                                                        // Zip runs before importFiles, while the
                                                                        // distributor's files are still in FOLDERPATH.
                                                                        if (IsCreateZipForMailData)
                                                                            Zip(FOLDERPATH, MailUploadedData, DIST_ERPCODE);
                                                                        importFiles(FOLDERPATH);
                                                                    }
                                                                    else
                                                                    {
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", "DATERANGE does not match in all files" + Environment.NewLine);
                                                                        MailErrorBody = MailErrorBody + distName + ": " + DIST_ERPCODE + ": DATERANGE does not match in all files <br/>";
                                                                        // For each type the stored header is logged and
                                                                        // mailed; a slot that was never filled is null and
                                                                        // adds nothing. The inner move runs on the first
                                                                        // pass and takes all of this distributor's files
                                                                        // with FILEEXTENSION from FOLDERPATH to
                                                                        // RejectedFilePath, so later passes find none.
                                                                        for (int i = 0; i < dateRangeFileType.Length; i++)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", dateRangeFileType[i] + ": " + dateRange[i]);
                                                                            MailErrorBody = MailErrorBody + dateRangeFileType[i] + ": " + dateRange[i];

                                                                            foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                                                                            {
                                                                                if (POSTFIXTIMESTAMP.ToUpper() == "YES")
                                                                                {
                                                                                    // Keeps the name up to its first dot and appends a
                                                                                    // 14-digit local timestamp. "ABC_D01_SALES.txt"
                                                                                    // becomes "ABC_D01_SALES_" plus yyyyMMddHHmmss plus
                                                                                    // ".txt", so repeated rejections overwrite each
                                                                                    // other only within the same second.
                                                                                    string uniqname = fi1.Name.Substring(0, fi1.Name.IndexOf('.')) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + FILEEXTENSION;
                                                                                    File.Copy(FOLDERPATH + "/" + fi1.Name, RejectedFilePath + "/" + uniqname, true);

                                                                                }
                                                                                else
                                                                                    File.Copy(FOLDERPATH + "/" + fi1.Name, RejectedFilePath + "/" + fi1.Name, true);
                                                                                File.Delete(FOLDERPATH + "/" + fi1.Name);
                                                                                list.Remove(FOLDERPATH + "/" + fi1.Name);
                                                                            }
                                                                        }
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", "Files Moved To Rejected Folder");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (IsCreateZipForMailData)
                                                                        Zip(FOLDERPATH, MailUploadedData, DIST_ERPCODE);
                                                                    importFiles(FOLDERPATH);
                                                                }
                                                                // A separator is added so the next distributor's
                                                                // errors start on a new line of the mail.
                                                                if (MailErrorBody != "")
                                                                    MailErrorBody += " <br/> ";
                                                            }
                                                            else
                                                            {
                                                                // Reached when the first count matched but the
                                                                // recount did not. Each name in the distributor
                                                                // sequence is looked up; a missing file is logged
                                                                // and flagAD is cleared. Under convention "2" each
                                                                // present file is also moved from ReceivePath to
                                                                // MovedReceiveIncompleteSets when it exists there,
                                                                // and only this convention adds missing files to
                                                                // MailErrorBody.
                                                                txtToDt.WriteToLogFile("MainForm_Load ", "No. of Files matching but required files missing");
                                                                for (int fileCount = 0; fileCount < strArrFileSequenceDist.Length; fileCount++)
                                                                {
                                                                    if (FILENAMING == "1")
                                                                    {
                                                                        if (di.GetFileSystemInfos(strArrFileSequenceDist[fileCount] + validName + YEAREXTENSION + "*." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", strArrFileSequenceDist[fileCount] + validName + "*." + FILEEXTENSION + " file not present");
                                                                            flagAD = false;
                                                                        }
                                                                    }
                                                                    else if (FILENAMING == "2")
                                                                    {
                                                                        if (di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION + " file not present");
                                                                            MailErrorBody = MailErrorBody + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION + " file not present <br/> ";
                                                                            flagAD = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            //Moving Received files to MovedReceiveIncompleteSets
                                                                            if (File.Exists(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION))
                                                                            {
                                                                                File.Copy(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION, MovedReceiveIncompleteSets + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION, true);
                                                                                File.Delete(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION);
                                                                                list.Remove(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + ".txt");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Fewer files than required. The log and mail lines
                                                            // are skipped for the primary-file row, whose
                                                            // erpcode equals strCMP_PRIMARYFILE, so that extra
                                                            // code does not report an incomplete set. The
                                                            // per-file check then uses the XML sequence rather
                                                            // than the distributor's own.
                                                            if (noOfFiles < Convert.ToInt32(TOTALFILES))
                                                            {
                                                                if (DIST_ERPCODE != strCMP_PRIMARYFILE)
                                                                {
                                                                    txtToDt.WriteToLogFile("MainForm_Load ", "No. of Files does not match requirement of " + TOTALFILES + " files");
                                                                    MailErrorBody = MailErrorBody + distName + " : " + DIST_ERPCODE + " No. of Files does not match requirement of " + TOTALFILES + " files <br/> ";
                                                                }

                                                                for (int fileCount = 0; fileCount < strArrFileSequence.Length; fileCount++)
                                                                {
                                                                    if (FILENAMING == "1")
                                                                    {
                                                                        if (di.GetFileSystemInfos(strArrFileSequence[fileCount] + validName + YEAREXTENSION + "*." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", strArrFileSequence[fileCount] + validName + "*." + FILEEXTENSION + " file not present");
                                                                            flagAD = false;
                                                                        }
                                                                    }
                                                                    else if (FILENAMING == "2")
                                                                    {
                                                                        if (di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION + " file not present");
                                                                            flagAD = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (File.Exists(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION))
                                                                            {
                                                                                File.Copy(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION, MovedReceiveIncompleteSets + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION, true);
                                                                                File.Delete(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION);
                                                                                list.Remove(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + ".txt");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // More files than required: each matching name
                                                                // listed from di's folder is moved from ReceivePath
                                                                // to MovedReceiveIncompleteSets, and the counts are
                                                                // logged and mailed. File.Copy throws if that name
                                                                // is not present under ReceivePath, which ends the
                                                                // pass through the outer catch.
                                                                foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                                                                {
                                                                    File.Copy(ReceivePath + "/" + fi1.Name, MovedReceiveIncompleteSets + "/" + fi1.Name, true);
                                                                    File.Delete(ReceivePath + "/" + fi1.Name);
                                                                    list.Remove(ReceivePath + "/" + fi1.Name);
                                                                }
                                                                txtToDt.WriteToLogFile("MainForm_Load ", " No. of Files does not match requirement of " + TOTALFILES + " files, received " + noOfFiles + " files");
                                                                MailErrorBody = MailErrorBody + distName + " : " + DIST_ERPCODE + ", No. of Files does not match requirement of " + TOTALFILES + " files, received " + noOfFiles + " files <br/> ";
                                                            }
                                                        }
                                                        txtToDt.WriteToLogFile("MainForm_Load ", distName + " : " + DIST_ERPCODE + "Inspection Ended " + Environment.NewLine);
                                                    }
                                                    else
                                                    {
                                                        // A distributor without a file type is only logged.
                                                        // Its files stay in place and in list, so the final
                                                        // sweep moves them to MovedOtherFiles if they still
                                                        // exist.
                                                        txtToDt.WriteToLogFile("MainForm_Load SERVER side ", "FILETYPE not specified for " + DIST_ERPCODE + ", Can Not Inspect File" + Environment.NewLine);
                                                    }
                                                }
                                                else
                                                {
                                                    // Application.Exit only asks the message loops to
                                                    // close and then returns. After the break, this
                                                    // method still runs the inactive-distributor move,
                                                    // the NONFWHCPATH loop and the closing steps.
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Stopped as Importing Running " + Environment.NewLine);
                                                    Application.Exit();
                                                    break;
                                                }
                                            }

                                            //FOR EXTRA IF ANY DISTRIBUTOR FILE ARE PRESENT BUT NOT PRESENT IN SETTINGS THEN MOVE THE FILE TO INACTIVE DIST FILTER PATH
                                            if (!InactiveDistributors)
                                            {
                                                // conn is reopened only if something closed it;
                                                // normally it is still open from the loop above.
                                                if (conn.State == ConnectionState.Closed) conn.Open();

                                                // Mirrors the main query but keeps IsActive='false'
                                                // rows, so files of inactive distributors named in
                                                // the input folder are moved to
                                                // InactiveDistributorPath instead of staying there.
                                                // The file pattern uses FILEEXTENSION as left by the
                                                // last distributor processed.
                                                strSql = "select pdistributor.distributorid,erpcode,distributor from pdistributor,DistributorFileTypeSettings  where  DistributorFileTypeSettings.distributorid= pdistributor.distributorid  ";
                                                if (flagApplyCutOffDateDiff)
                                                    strSql += " and DistributorFileTypeSettings.IsDifferentialImport = 'true' ";

                                                strSql += " and  pdistributor.IsActive='false' ";
                                                strSql = strSql +
                                                    " and pdistributor.ERPCode in (" + fileName + ")";
                                                strSql = strSql +
                                                    " union " +
                                                    "select '000000000000000' ,'" + strCMP_PRIMARYFILE + "','" + strCMP_PRIMARYFILE + "' from pdistributor,DistributorFileTypeSettings " +
                                                    " where DistributorFileTypeSettings.distributorid='000000000000000' " +
                                                    " order by pdistributor.distributorid";

                                                odbcCommand1Comm = new OdbcCommand(strSql, conn); OdbcDataReader odbcDataReader1Inactive = odbcCommand1Comm.ExecuteReader();

                                                while (odbcDataReader1Inactive.Read())
                                                {
                                                    // The same per-distributor fields are reset here,
                                                    // although only the ERP code is needed to move the
                                                    // files.
                                                    strDiffCutOffDate = "";
                                                    returnPeriodFlag = true;
                                                    isDiffImportDist = false;
                                                    isFileForDiff = false;
                                                    isFileForOld = false;
                                                    distName = odbcDataReader1Inactive["distributor"].ToString();
                                                    DIST_ERPCODE = odbcDataReader1Inactive["erpcode"].ToString();
                                                    lastErpCode = DIST_ERPCODE;
                                                    // DIST_ID is parsed as in the main loop; the move
                                                    // below only needs the ERP code.
                                                    DIST_ID = int.Parse(odbcDataReader1Inactive["distributorid"].ToString()).ToString();
                                                    foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                                                    {
                                                        // Copy with overwrite, delete and removal from list
                                                        // together take each file out of the input folder
                                                        // and out of the final leftover sweep.
                                                        File.Copy(FOLDERPATH + "/" + fi1.Name, InactiveDistributorPath + "/" + fi1.Name, true);
                                                        File.Delete(FOLDERPATH + "/" + fi1.Name);
                                                        list.Remove(FOLDERPATH + "/" + fi1.Name);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            txtToDt.WriteToLogFile("MainForm_Load ", "No files in RECEIVE Folder" + Environment.NewLine);

                                        //Inspecting files of distributors without file wise hash code
                                        di = new DirectoryInfo(NONFWHCPATH);
                                        // From here di and FOLDERPATH point at NONFWHCPATH, so
                                        // rejection moves and importFiles calls in this loop act
                                        // on that folder. FOLDERPATH keeps this value for the rest
                                        // of the pass.
                                        FOLDERPATH = NONFWHCPATH;
                                        txtToDt.WriteToLogFile("MainForm_Load ", "Start Non FileWiseHashCode Entry Loop ");
                                        DataTable DTERPCODE = new DataTable();
                                        DTERPCODE.Columns.Add("ERPCODE");
                                        // Distinct ERP codes are gathered from names shaped
                                        // COMPANYALIAS_code_rest.txt, so "ABC_D01_SALES.txt" gives
                                        // "D01". The check with DataTable.Select makes DTERPCODE a
                                        // set, so each code is inspected once however many files
                                        // it has.
                                        foreach (FileInfo fi in di.GetFileSystemInfos(COMPANYALIAS + "_*.txt"))
                                        {
                                            isFileForOld = false;
                                            string nonFWHCFileName = fi.Name;
                                            nonFWHCFileName = nonFWHCFileName.Substring(nonFWHCFileName.IndexOf("_") + 1);
                                            nonFWHCFileName = nonFWHCFileName.Substring(0, nonFWHCFileName.LastIndexOf("_"));
                                            DIST_ERPCODE = nonFWHCFileName;
                                            // The filter for code D01 is "ERPCODE = 'D01'"; a row
                                            // is added only when Select finds none.
                                            string ERPCODEfilter = "ERPCODE = '" + DIST_ERPCODE + "'";
                                            DataRow[] ERPCODERow = DTERPCODE.Select(ERPCODEfilter);
                                            if (ERPCODERow != null && ERPCODERow.Length == 0)
                                            {
                                                DTERPCODE.Rows.Add(new object[] { DIST_ERPCODE });
                                            }
                                        }
                                        foreach (DataRow drERPCODE in DTERPCODE.Rows)
                                        {
                                            // isNonFWHCImportStart is true for this loop and false
                                            // in the database loop above.
                                            isNonFWHCImportStart = true;
                                            strDiffCutOffDate = "";
                                            returnPeriodFlag = true;
                                            isDiffImportDist = false;
                                            isFileForDiff = false;
                                            isFileForOld = false;
                                            DIST_ERPCODE = drERPCODE["ERPCODE"].ToString();
                                            if (conn.State == ConnectionState.Closed) conn.Open();
                                            if (conn1.State == ConnectionState.Closed) conn1.Open();
                                            // OdbcCommand binds parameters by position to the ?
                                            // placeholder, so the "@erpcode" name is only a label.
                                            // If several rows match, the last row read sets
                                            // DIST_ID and distName; if none match, neither is
                                            // assigned here.
                                            OdbcCommand distributorCmd = new OdbcCommand("SELECT distributorid,Distributor FROM Pdistributor WHERE erpcode = ?", conn);
                                            distributorCmd.Parameters.AddWithValue("@erpcode", DIST_ERPCODE);
                                            OdbcDataReader distributorReader = distributorCmd.ExecuteReader();
                                            while (distributorReader.Read())
                                            {
                                                DIST_ID = distributorReader["distributorid"].ToString();
                                                distName = distributorReader["Distributor"].ToString();
                                            }
                                            // Only differential settings rows are used. DIST_ID is
                                            // not normalized here, so a fifteen-character id
                                            // passes through PadLeft(15, '0') unchanged.
                                            OdbcCommand fileTypeCmd = new OdbcCommand("select FileSequence,NamingConvension,NoOfFiles, a.controlid as FileType, b.ControlId as FileExtension,DateFormat,DiffCutOffDate,IsDifferentialImport from DistributorFileTypeSettings, FileTypemaster a, FileTypeMaster b where  a.id=DistributorFileTypeSettings.filetype and b.id=DistributorFileTypeSettings.FileExtension and distributorid ='" + DIST_ID.PadLeft(15, '0') + "' and DistributorFileTypeSettings.IsDifferentialImport='true'", conn1);
                                            OdbcDataReader fileTypeReader = fileTypeCmd.ExecuteReader();
                                            while (fileTypeReader.Read())
                                            {
                                                //CHECK IMPORTING PROCESS RUNNING OR NOT
                                                cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'IMPORTINGPROCESS'", conn);
                                                // Rechecked for every settings row. A value other
                                                // than "0" logs, requests exit and leaves only this
                                                // inner loop; the outer foreach then moves on to the
                                                // next code.
                                                result = cmd.ExecuteScalar();
                                                if (result != null && result != DBNull.Value)
                                                {
                                                    strIMPORTINGPROCESS = result.ToString();
                                                }
                                                if (strIMPORTINGPROCESS == "0")
                                                {
                                                    // Fields are filled as in the database loop, but
                                                    // here inside the reader loop, so each settings row
                                                    // of the code is inspected in turn rather than only
                                                    // the last.
                                                    TOTALFILES = fileTypeReader["NoOfFiles"].ToString();
                                                    FILENAMING = fileTypeReader["NamingConvension"].ToString();
                                                    if (fileTypeReader["DiffCutOffDate"].ToString() != "")
                                                        strDiffCutOffDate = fileTypeReader["DiffCutOffDate"].ToString();
                                                    if (fileTypeReader["IsDifferentialImport"].ToString() != "")
                                                        isDiffImportDist = bool.Parse(fileTypeReader["IsDifferentialImport"].ToString());
                                                    CHECKFILESEQUENCEDIST = fileTypeReader["FileSequence"].ToString();
                                                    FILETYPE = fileTypeReader["FileType"].ToString();
                                                    FILEEXTENSION = fileTypeReader["FileExtension"].ToString();
                                                    DISTDATEFORMAT = fileTypeReader["DateFormat"].ToString();
                                                    strDistDateFormat = fileTypeReader["DateFormat"].ToString();

                                                    if (FILETYPE != "" && FILETYPE != null && FILETYPE != "UNKNOWN")
                                                    {
                                                        // The XML values are reloaded per settings row; the
                                                        // mail settings used at the end come from the last
                                                        // row to reach this point.
                                                        CHECKBYPRODUCT = dtXML.Rows[0]["CHECKBYPRODUCT"].ToString();
                                                        DATEPERIOD = dtXML.Rows[0]["DATEPERIOD"].ToString();
                                                        SENDMAILFLAG = dtXML.Rows[0]["SENDMAILFLAG"].ToString();
                                                        SMTPSERVER = dtXML.Rows[0]["SMTPSERVER"].ToString();
                                                        SMTPSERVERPORT = dtXML.Rows[0]["SMTPSERVERPORT"].ToString();
                                                        SMTPUSERID = dtXML.Rows[0]["SMTPUSERID"].ToString();
                                                        SMTPPWD = dtXML.Rows[0]["SMTPPASSWORD"].ToString();
                                                        if (emailIdFromSettings != "")
                                                            TOEMAILID = emailIdFromSettings;
                                                        else
                                                            TOEMAILID = SMTPUSERID;
                                                        YEAREXTENSION = dtXML.Rows[0]["YEAREXTENSION"].ToString();
                                                        SPLITFILEPERIOD = dtXML.Rows[0]["SPLITFILEPERIOD"].ToString();
                                                        FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();
                                                        WHOLEFILEFOLDERPATH = dtXML.Rows[0]["WHOLEFILEFOLDERPATH"].ToString();
                                                        DUPLICATEVOUCHERCHECK = dtXML.Rows[0]["DUPLICATEVOUCHERCHECK"].ToString();
                                                        POSTDATECHECK = dtXML.Rows[0]["POSTDATECHECK"].ToString();

                                                        //CHECKING FYSTART DATE
                                                        DateTime fyStartDate;
                                                        fyStartDate = new DateTime();

                                                        // Here break leaves only the settings-row loop of
                                                        // the current ERP code; the next code in DTERPCODE
                                                        // is still inspected.
                                                        if (FINYEARMONTH != "")
                                                        {
                                                            if (!DateTime.TryParse(FINYEARMONTH, out fyStartDate))
                                                            {
                                                                txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not valid ");
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not provided ");
                                                            break;
                                                        }

                                                        strArrValidDates = DATEPERIOD.Split(new char[] { '-' });
                                                        // CHECKFILESEQUENCE is not reloaded in this loop, so
                                                        // strArrFileSequence keeps the XML sequence last
                                                        // read above. Only the fewer-files branch uses it.
                                                        strArrFileSequence = CHECKFILESEQUENCE.Split(new char[] { ',' });
                                                        strArrFileSequenceDist = CHECKFILESEQUENCEDIST.Split(new char[] { ',' });
                                                        validName = DIST_ID.PadLeft(2, '0');
                                                        txtToDt.WriteToLogFile("MainForm_Load ", distName + " : " + DIST_ERPCODE + " Inspection Started");

                                                        if (!Directory.Exists(VERIFIEDFOLDERPATH))
                                                        {
                                                            System.IO.Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                                                        }

                                                        if (FILENAMING == "1")
                                                        {
                                                            noOfFiles = di.GetFiles("??" + int.Parse(DIST_ID).ToString().PadLeft(2, '0').ToString() + YEAREXTENSION + "??." + FILEEXTENSION).Length;
                                                        }
                                                        else if (FILENAMING == "2")
                                                        {
                                                            noOfFiles = 0;
                                                            // Unlike the first loop, convention "2" counts
                                                            // against the distributor's own sequence from the
                                                            // start, so the recount below gives the same number.
                                                            for (int i = 0; i < strArrFileSequenceDist.Length; i++)
                                                            {
                                                                noOfFiles = noOfFiles + di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i] + "." + FILEEXTENSION).Length;
                                                            }
                                                        }
                                                        else if (FILENAMING == "3")
                                                        {
                                                            noOfFiles = di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "*." + FILEEXTENSION).Length;
                                                        }
                                                        // The test is "at least" rather than "equal". With
                                                        // TOTALFILES 3 and four matching files the set
                                                        // passes here, whereas the first loop would have
                                                        // moved it to MovedReceiveIncompleteSets.
                                                        if (noOfFiles >= Convert.ToInt32(TOTALFILES))
                                                        {
                                                            if (FILENAMING == "2")
                                                            {
                                                                noOfFiles = 0;
                                                                for (int i = 0; i < strArrFileSequenceDist.Length; i++)
                                                                {
                                                                    noOfFiles = noOfFiles + di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i] + "." + FILEEXTENSION).Length;
                                                                }
                                                            }
                                                            if (noOfFiles >= Convert.ToInt32(TOTALFILES))
                                                            {
                                                                totalCases += 1;
                                                                txtToDt.WriteToLogFile("startprocess ", "Dist loop " + totalCases);
                                                                //Finding all the filetype EXCLUDING PRODUCT, STOCK, RETAILER
                                                                string dateRangeCheckFileType = CHECKFILESEQUENCEDIST.Replace("PRODUCT,RETAILER,", "");
                                                                dateRangeCheckFileType = dateRangeCheckFileType.Replace(",CLOSINGSTOCK", "");
                                                                string[] dateRangeFileType = dateRangeCheckFileType.Split(new char[] { ',' });
                                                                //Daterange check for all the filetyes except product and stock
                                                                string[] dateRange = new string[dateRangeFileType.Length];
                                                                int dateRangeIndex = 0;
                                                                for (int i = 0; i < dateRangeFileType.Length; i++)
                                                                {
                                                                    foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + dateRangeFileType[i] + "." + FILEEXTENSION))
                                                                    {
                                                                        string[] containsText = File.ReadAllLines(fi1.FullName);
                                                                        if (containsText.Length != 0)
                                                                        {
                                                                            if (containsText[0].Contains("DATERANGE"))
                                                                            {
                                                                                if (fi1.Name.Contains("SALE") || fi1.Name.Contains("PURCHASE") || fi1.Name.Contains("ADJUSTMENT"))
                                                                                {
                                                                                    dateRange[dateRangeIndex++] = containsText[0];
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (dateRangeIndex > 1)
                                                                {
                                                                    bool dateRangeCheck = true;
                                                                    for (int i = 0; i < dateRangeIndex - 1; i++)
                                                                    {
                                                                        if (dateRange[i] != dateRange[i + 1])
                                                                        {
                                                                            dateRangeCheck = false;
                                                                        }
                                                                    }
                                                                    if (dateRangeCheck)
                                                                    {
                                                                        // Files in NONFWHCPATH are imported without the Zip
                                                                        // step.
                                                                        importFiles(NONFWHCPATH);
                                                                    }
                                                                    else
                                                                    {
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", "DATERANGE does not match in all files" + Environment.NewLine);
                                                                        MailErrorBody = MailErrorBody + distName + ": " + DIST_ERPCODE + ": DATERANGE does not match in all files <br/>";
                                                                        for (int i = 0; i < dateRangeFileType.Length; i++)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", dateRangeFileType[i] + ": " + dateRange[i]);
                                                                            MailErrorBody = MailErrorBody + dateRangeFileType[i] + ": " + dateRange[i];

                                                                            // Rejected files are taken from FOLDERPATH, which
                                                                            // now equals NONFWHCPATH.
                                                                            foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_*." + FILEEXTENSION))
                                                                            {
                                                                                if (POSTFIXTIMESTAMP.ToUpper() == "YES")
                                                                                {
                                                                                    string uniqname = fi1.Name.Substring(0, fi1.Name.IndexOf('.')) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + FILEEXTENSION;
                                                                                    File.Copy(FOLDERPATH + "/" + fi1.Name, RejectedFilePath + "/" + uniqname, true);
                                                                                }
                                                                                else
                                                                                    File.Copy(FOLDERPATH + "/" + fi1.Name, RejectedFilePath + "/" + fi1.Name, true);
                                                                                File.Delete(FOLDERPATH + "/" + fi1.Name);
                                                                                list.Remove(FOLDERPATH + "/" + fi1.Name);
                                                                            }
                                                                        }
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", "Files Moved To Rejected Folder");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    importFiles(NONFWHCPATH);
                                                                }
                                                                if (MailErrorBody != "")
                                                                    MailErrorBody += " <br/> ";
                                                            }
                                                            else
                                                            {
                                                                // Missing files here are only logged and clear
                                                                // flagAD; unlike the first loop, nothing is added to
                                                                // MailErrorBody.
                                                                txtToDt.WriteToLogFile("MainForm_Load ", "No. of Files matching but required files missing");
                                                                for (int fileCount = 0; fileCount < strArrFileSequenceDist.Length; fileCount++)
                                                                {
                                                                    if (FILENAMING == "1")
                                                                    {
                                                                        if (di.GetFileSystemInfos(strArrFileSequenceDist[fileCount] + validName + YEAREXTENSION + "*." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", strArrFileSequenceDist[fileCount] + validName + "*." + FILEEXTENSION + " file not present");
                                                                            flagAD = false;
                                                                        }
                                                                    }
                                                                    else if (FILENAMING == "2")
                                                                    {
                                                                        if (di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION).Length != 1)
                                                                        {
                                                                            txtToDt.WriteToLogFile("MainForm_Load ", COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION + " file not present");
                                                                            flagAD = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (File.Exists(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION))
                                                                            {
                                                                                File.Copy(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION, MovedReceiveIncompleteSets + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION, true);
                                                                                File.Delete(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION);
                                                                                list.Remove(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + ".txt");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Fewer files is logged for every code, including
                                                            // the primary file, with no mail line.
                                                            txtToDt.WriteToLogFile("MainForm_Load ", "No. of Files does not match requirement of " + TOTALFILES + " files");
                                                            for (int fileCount = 0; fileCount < strArrFileSequence.Length; fileCount++)
                                                            {
                                                                if (FILENAMING == "1")
                                                                {
                                                                    if (di.GetFileSystemInfos(strArrFileSequence[fileCount] + validName + YEAREXTENSION + "*." + FILEEXTENSION).Length != 1)
                                                                    {
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", strArrFileSequence[fileCount] + validName + "*." + FILEEXTENSION + " file not present");
                                                                        flagAD = false;
                                                                    }
                                                                }
                                                                else if (FILENAMING == "2")
                                                                {
                                                                    if (di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION).Length != 1)
                                                                    {
                                                                        txtToDt.WriteToLogFile("MainForm_Load ", COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION + " file not present");
                                                                        flagAD = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (File.Exists(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION))
                                                                        {
                                                                            File.Copy(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION, MovedReceiveIncompleteSets + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION, true);
                                                                            File.Delete(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + "." + FILEEXTENSION);
                                                                            list.Remove(ReceivePath + "/" + COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequence[fileCount] + ".txt");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        txtToDt.WriteToLogFile("MainForm_Load ", distName + " : " + DIST_ERPCODE + "Inspection Ended " + Environment.NewLine);
                                                    }
                                                }
                                                else
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", "Stopped as Importing Running " + Environment.NewLine);
                                                    Application.Exit();
                                                    break;
                                                }
                                            }
                                        }

                                        txtToDt.WriteToLogFile("MainForm_Load ", "End Non FileWiseHashCode Entry Loop " + Environment.NewLine);

                                        if (IsAlertSystem)
                                        {
                                            // EndTime is formatted with the invariant culture as
                                            // day, English month abbreviation, year and 12-hour
                                            // time with an AM/PM designator.
                                            objProcessEntityForUpdation.EndTime = DateTime.Now.ToString("dd/MMM/yyyy hh:mm tt", CultureInfo.InvariantCulture);
                                            objProcessDML.executeUpdateNonQuery(strSQLiteConn, objProcessEntityForUpdation);
                                        }
                                    }
                                    else
                                        txtToDt.WriteToAppLogFile("MainForm_Load SERVER side ", "Needs database connection string " + Environment.NewLine);

                                    // Every "*_CLOSINGSTOCK.txt" still in ReceivePath is moved to
                                    // MovedClosingStockFiles and dropped from list, so these files
                                    // never reach the MovedOtherFiles sweep.
                                    foreach (FileInfo fi in new DirectoryInfo(ReceivePath).GetFileSystemInfos("*_CLOSINGSTOCK.txt"))
                                    {
                                        if (File.Exists(ReceivePath + "/" + fi.Name))
                                        {
                                            File.Copy(ReceivePath + "/" + fi.Name, MovedClosingStockFiles + "/" + fi.Name, true);
                                            File.Delete(ReceivePath + "/" + fi.Name);
                                            list.Remove(ReceivePath + "/" + fi.Name);
                                        }
                                    }

                                    //REMOVING THE SCHEMA.INI FILE FOR THE NEXT RUN
                                    File.Delete(ReceivePath + "/schema.ini");
                                    // File.Delete does not throw when the file is absent, and
                                    // ReceivePath was checked at startup, so the delete above does
                                    // nothing when no schema.ini exists.
                                    list.Remove(ReceivePath + "/schema.ini");
                                    // The heading is added whenever list still holds entries; each
                                    // remaining path that still exists is then moved and named in
                                    // the mail.
                                    if (list.Count > 0)
                                    {
                                        MailErrorBody += "Following File Moved to MovedOtherFiles folder <br/> ";
                                        txtToDt.WriteToLogFile("MainForm_Load ", "Following File Moved to MovedOtherFiles folder " + Environment.NewLine);
                                    }
                                    foreach (string remainingFile in list)
                                    {
                                        if (File.Exists(remainingFile))
                                        {
                                            // The file name is the text after the last '/'. The
                                            // file is copied into MovedOtherFiles with overwrite
                                            // and the source is deleted.
                                            string remainingFileName = remainingFile.Substring(remainingFile.LastIndexOf("/") + 1);
                                            File.Copy(remainingFile, MovedOtherFiles + "/" + remainingFileName, true);
                                            File.Delete(remainingFile);

                                            // Each moved leftover name is added to the mail body
                                            // and the log, so recipients see which files were set
                                            // aside.
                                            MailErrorBody = MailErrorBody + remainingFileName + " <br/> ";
                                            txtToDt.WriteToLogFile("MainForm_Load ", remainingFileName + Environment.NewLine);
                                        }
                                    }
                                    // The consolidated log receives the error body on every SERVER
                                    // run that gets this far, even when the body is empty.
                                    txtToDt.WriteToConsolidatedLogFile("MainForm_Load ", MailErrorBody);
                                    // SENDMAILFLAG and TOEMAILID come from the last distributor
                                    // that had a file type. The subject joins COMPANYALIAS, "Error
                                    // Log" and the current time in the current culture.
                                    if (SENDMAILFLAG.ToUpper() == "YES" && MailErrorBody.Trim() != string.Empty)
                                    {
                                        sendMail(TOEMAILID, VERIFIEDFOLDERPATH, COMPANYALIAS + " Error Log " + DateTime.Now.ToString(), MailErrorBody);
                                    }

                                    if (IsAlertSystem)
                                    {
                                        // Counts the .txt files still left in ReceivePath and
                                        // records that count before the "Ended" entry.
                                        DirectoryInfo receiveDI = new DirectoryInfo(ReceivePath);
                                        int receiveNoOfFiles = receiveDI.GetFiles("*.txt").Length;

                                        objProcessDML.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log/", logFile, "Info", "No. of files in Receive " + receiveNoOfFiles, "0", 0, "FileInspection_IFI", "", "", System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());
                                        objProcessDML.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log/", logFile, "Info", "Ended", "0", 0, "FileInspection_IFI", "", "", System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());

                                    }
                                }
                                else
                                {
                                    txtToDt.WriteToLogFile("MainForm_Load ", "Stopped as Importing Running " + Environment.NewLine);
                                    Application.Exit();
                                }
                            }
                            else if (IMPORTAT == "CLIENT")
                            {

                                txtToDt.WriteToLogFile("Run At ", "CLIENT ");
                                //Client machine has no FileWiseHashCode: files are split while imported
                                isNonFWHCImportStart = true;
                                // Overrides the SETTINGS value, so differential import is on for
                                // every CLIENT run.
                                IsDifferentialImport = true;
                                //Reading Distributor XML
                                enden.SetDecryptSchedular(distFilePath);
                                // The DistSettings file is read between SetDecryptSchedular and
                                // SetEncryptSchedular on the same path. If ReadXml throws, the
                                // second call is skipped and control goes to the outer catch.
                                dsDistXML.ReadXml(distFilePath);
                                dtDistXML = dsDistXML.Tables["DistSettings"];
                                enden.SetEncryptSchedular(distFilePath);

                                //Client Settings                                
                                COMPANYALIAS = dtXML.Rows[0]["COMPANYALIAS"].ToString();
                                // Settings come from two sources: client identity and most common
                                // values from the Settings XML, and folder, file type, date
                                // format, product check and mail flag from DistSettings.
                                // COMPANYALIAS from the database is replaced by the XML value.
                                DIST_ERPCODE = dtXML.Rows[0]["DIST_ERPCODE"].ToString();
                                DIST_ID = dtXML.Rows[0]["DIST_ID"].ToString();

                                //Distributor Settings
                                FOLDERPATH = dtDistXML.Rows[0]["FOLDERPATH"].ToString();
                                // In CLIENT mode VERIFIEDFOLDERPATH comes from DistSettings, and
                                // this value is also what DaywiseTransactionCheck receives at the
                                // end.
                                VERIFIEDFOLDERPATH = dtDistXML.Rows[0]["VERIFIEDFOLDERPATH"].ToString();
                                TOTALFILES = dtDistXML.Rows[0]["TOTALFILES"].ToString();
                                FILETYPE = dtDistXML.Rows[0]["FILETYPE"].ToString();
                                FILEEXTENSION = dtDistXML.Rows[0]["FILEEXTENSION"].ToString();
                                DISTDATEFORMAT = dtDistXML.Rows[0]["DATEFORMAT"].ToString();

                                //Common For Both
                                FILENAMING = dtXML.Rows[0]["FILENAMING"].ToString();
                                CHECKFILESEQUENCE = dtXML.Rows[0]["CHECKFILESEQUENCE"].ToString();
                                CHECKBYPRODUCT = dtDistXML.Rows[0]["CHECKBYPRODUCT"].ToString();
                                DATEPERIOD = dtXML.Rows[0]["DATEPERIOD"].ToString();
                                SENDMAILFLAG = dtDistXML.Rows[0]["SENDMAILFLAG"].ToString();
                                SMTPSERVER = dtXML.Rows[0]["SMTPSERVER"].ToString();
                                SMTPSERVERPORT = dtXML.Rows[0]["SMTPSERVERPORT"].ToString();
                                SMTPUSERID = dtXML.Rows[0]["SMTPUSERID"].ToString();
                                SMTPPWD = dtXML.Rows[0]["SMTPPASSWORD"].ToString();
                                // ERRORLOGEMAILID, when non-empty, replaces SMTPUSERID as the mail
                                // recipient.
                                if (dtDistXML.Rows[0]["ERRORLOGEMAILID"].ToString() != "")
                                    TOEMAILID = dtDistXML.Rows[0]["ERRORLOGEMAILID"].ToString();
                                else
                                    TOEMAILID = SMTPUSERID;
                                YEAREXTENSION = dtXML.Rows[0]["YEAREXTENSION"].ToString();
                                SPLITFILEPERIOD = dtXML.Rows[0]["SPLITFILEPERIOD"].ToString();
                                FINYEARMONTH = dtXML.Rows[0]["FINYEARMONTH"].ToString();
                                WHOLEFILEFOLDERPATH = dtXML.Rows[0]["WHOLEFILEFOLDERPATH"].ToString();
                                DUPLICATEVOUCHERCHECK = dtXML.Rows[0]["DUPLICATEVOUCHERCHECK"].ToString();
                                POSTDATECHECK = dtXML.Rows[0]["POSTDATECHECK"].ToString();

                                //CHECKING FYSTART DATE
                                DateTime fyStartDate;
                                fyStartDate = new DateTime();

                                // Unlike SERVER mode, a bad financial-year date only records the
                                // error and clears flagAllFiles; inspection continues.
                                if (FINYEARMONTH != "")
                                {
                                    if (!DateTime.TryParse(FINYEARMONTH, out fyStartDate))
                                    {
                                        MailErrorBody += "Financial Year Start date not valid <br/> ";
                                        txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not valid ");
                                        flagAllFiles = false;
                                    }
                                }
                                else
                                {
                                    MailErrorBody += "Financial Year Start date not provided <br/> ";
                                    txtToDt.WriteToLogFile("MainForm_Load ", " Financial Year Start date not provided ");
                                    flagAllFiles = false;
                                }
                                strArrValidDates = DATEPERIOD.Split('-');
                                // In CLIENT mode the distributor sequence is the XML
                                // CHECKFILESEQUENCE, so the count and date checks use a single
                                // list.
                                strArrFileSequenceDist = CHECKFILESEQUENCE.Split(',');
                                // With an empty FOLDERPATH, di keeps the DirectoryInfo built from
                                // the Settings XML FOLDERPATH.
                                if (FOLDERPATH != "") di = new DirectoryInfo(FOLDERPATH);
                                validName = DIST_ID.PadLeft(2, '0');

                                txtToDt.WriteToLogFile("MainForm_Load ", DIST_ERPCODE + " Inspection Started");
                                if (VERIFIEDFOLDERPATH != "")
                                {
                                    if (!System.IO.Directory.Exists(VERIFIEDFOLDERPATH))
                                    {
                                        System.IO.Directory.CreateDirectory(VERIFIEDFOLDERPATH);
                                    }
                                }
                                if (di != null)
                                {
                                    // Convention "1" uses a looser pattern here, "*" + two-digit
                                    // id + "*." + extension, e.g. "*07*.txt". Convention "3" is
                                    // not handled, so noOfFiles keeps its prior value.
                                    if (FILENAMING == "1")
                                        noOfFiles = di.GetFiles("*" + validName + "*." + FILEEXTENSION).Length;
                                    else if (FILENAMING == "2")
                                    {
                                        // The sum starts from the current value of noOfFiles,
                                        // which this branch does not reset.
                                        for (int i = 0; i < strArrFileSequenceDist.Length; i++)
                                        {
                                            noOfFiles = noOfFiles + di.GetFiles(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[i] + "." + FILEEXTENSION).Length;
                                        }
                                    }
                                    // Only exact equality passes, and there is no second recount
                                    // against a distributor-specific sequence as in SERVER mode.
                                    if (noOfFiles == Convert.ToInt32(TOTALFILES))
                                    {
                                        //Finding all the filetype EXCLUDING PRODUCT, STOCK, RETAILER
                                        string dateRangeCheckFileType = CHECKFILESEQUENCE.Replace("PRODUCT,RETAILER,", "");
                                        dateRangeCheckFileType = dateRangeCheckFileType.Replace(",CLOSINGSTOCK", "");
                                        string[] dateRangeFileType = dateRangeCheckFileType.Split(',');
                                        //Daterange check for all the filetyes except product and stock
                                        string[] dateRange = new string[dateRangeFileType.Length];
                                        int dateRangeIndex = 0;
                                        for (int i = 0; i < dateRangeFileType.Length; i++)
                                        {
                                            foreach (FileInfo fi1 in di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + dateRangeFileType[i] + "." + FILEEXTENSION))
                                            {
                                                string[] containsText = File.ReadAllLines(fi1.FullName);
                                                if (containsText.Length != 0)
                                                {
                                                    if (containsText[0].Contains("DATERANGE"))
                                                    {
                                                        if (fi1.Name.Contains("SALE") || fi1.Name.Contains("PURCHASE") || fi1.Name.Contains("ADJUSTMENT"))
                                                        {
                                                            dateRange[dateRangeIndex++] = containsText[0];
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (dateRangeIndex > 1)
                                        {
                                            bool dateRangeCheck = true;
                                            for (int i = 0; i < dateRangeIndex - 1; i++)
                                            {
                                                if (dateRange[i] != dateRange[i + 1])
                                                {
                                                    dateRangeCheck = false;
                                                }
                                            }
                                            if (dateRangeCheck)
                                            {
                                                if (IsCreateZipForMailData)
                                                    Zip(FOLDERPATH, MailUploadedData, DIST_ERPCODE);
                                                importFiles(FOLDERPATH);
                                            }
                                            else
                                            {
                                                // A mismatch in CLIENT mode is only logged: files
                                                // are not moved and nothing is added to
                                                // MailErrorBody.
                                                txtToDt.WriteToLogFile("MainForm_Load ", "DATERANGE does not match in all files");
                                                for (int i = 0; i < dateRangeFileType.Length; i++)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", dateRangeFileType[i] + ": " + dateRange[i]);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With fewer than two headers the set is zipped if
                                            // configured and imported, as in SERVER mode.
                                            if (IsCreateZipForMailData)
                                                Zip(FOLDERPATH, MailUploadedData, DIST_ERPCODE);
                                            importFiles(FOLDERPATH);
                                        }
                                    }
                                    else
                                    {
                                        // Missing files are only logged; no file is moved in
                                        // CLIENT mode.
                                        txtToDt.WriteToLogFile("MainForm_Load ", "No. of Files does not match requirement of " + TOTALFILES + " files");

                                        for (int fileCount = 0; fileCount < strArrFileSequenceDist.Length; fileCount++)
                                        {
                                            if (FILENAMING == "1")
                                            {
                                                if (di.GetFileSystemInfos(strArrFileSequenceDist[fileCount] + validName + "*." + FILEEXTENSION).Length != 1)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", strArrFileSequenceDist[fileCount] + validName + "*." + FILEEXTENSION + " file not present");
                                                }
                                            }
                                            else if (FILENAMING == "2")
                                            {
                                                if (di.GetFileSystemInfos(COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION).Length != 1)
                                                {
                                                    txtToDt.WriteToLogFile("MainForm_Load ", COMPANYALIAS + "_" + DIST_ERPCODE + "_" + strArrFileSequenceDist[fileCount] + "." + FILEEXTENSION + " file not present");
                                                }
                                            }
                                        }
                                    }
                                }
                                txtToDt.WriteToLogFile("MainForm_Load ", "Inspection Ended" + Environment.NewLine);
                            }
                        }

                        // Closes conn if any branch left it open; conn1 is left as it is and
                        // reopened below only if closed.
                        if (conn != null && conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        //day wise transaction check
                        if (!string.IsNullOrEmpty(DayCheck) && DayCheck.ToUpper() == "YES")
                        {
                            // Runs after inspection in both modes and after the first-split path,
                            // whenever settings and folders were complete.
                            DaywiseTransactionCheck(VERIFIEDFOLDERPATH);
                        }
                        else
                        {
                            txtToDt.WriteToLogFile("MainForm_Load ", "In App config file Value of Key DaywiseTransactionCheck Is NO: ");
                        }
                    }
                    else
                    {
                        // Inspection is refused, and only the log shows what is missing; neither
                        // list is mailed.
                        txtToDt.WriteToLogFile("MainForm_Load ", "Folder does not Exist :" + strMissingFolders);
                        txtToDt.WriteToLogFile("MainForm_Load ", "Settings does not Exist :" + strMissingSettings);
                    }

                    // Runs even when inspection was refused for missing settings or folders, as
                    // long as IMPORTAT holds "SERVER".
                    if (IMPORTAT == "SERVER")
                    {
                        if (CALLREJECTEDFILEMAILPROC.ToUpper().Equals("TRUE"))
                        {
                            if (conn1.State == ConnectionState.Closed) conn1.Open();
                            txtToDt.WriteToLogFile("MainForm_Load ", "Start Calling proc for Rejected Mail :");

                            // Checks through OBJECT_ID and type 'P' that the procedure exists in
                            // dbo before calling it; when it is absent, only the start and end log
                            // lines are written.
                            string query = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[prInsertRejectedEntriesInFWHC]') AND type in (N'P')";
                            OdbcCommand procExistsCmd = new OdbcCommand(query, conn1);
                            // ExecuteScalar returns the count as an object, and Convert.ToInt32
                            // turns it into the number tested below.
                            int count = Convert.ToInt32(procExistsCmd.ExecuteScalar());
                            if (count > 0)
                            {
                                try
                                {
                                    string query1 = "exec [prInsertRejectedEntriesInFWHC] ";
                                    OdbcCommand cmd2 = new OdbcCommand();
                                    cmd2.CommandText = query1;
                                    // A CommandTimeout of 0 means the call waits with no time
                                    // limit. A failure is caught here and logged, so the pass
                                    // still reaches Application.Exit.
                                    cmd2.CommandTimeout = 0; cmd2.Connection = conn1;
                                    cmd2.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    txtToDt.WriteToLogFile("FileInspection:EntryInFileWiseHashCode(),Error while executing prInsertRejectedEntriesInFWHC procedure, Error:" + ex.Message, DateTime.Now.ToString());
                                }
                            }
                            txtToDt.WriteToLogFile("MainForm_Load ", "End Calling proc for Rejected Mail :" + Environment.NewLine);
                        }
                    }
                }
                else
                {
                    // if running
                    txtToDt.WriteToLogFile("MainForm_Load ", "Application Already Running " + Environment.NewLine);
                    Application.Exit();
                }
                // Requests exit at the end of any run that leaves the try block normally; the
                // finally block still runs afterwards.
                Application.Exit();
            }
            catch (Exception ex)
            {
                // DIST_ERPCODE is the field value at the time of failure, which may come from
                // either SERVER loop or from the CLIENT XML. The app log adds lastErpCode from the
                // distributor queries.
                txtToDt.WriteToLogFile("MainForm_Load ", DIST_ERPCODE + "Inspection Ended " + Environment.NewLine);
                txtToDt.WriteToAppLogFile("startProcess : " + lastErpCode + " ", ex.Message);


                // With alerts on, the count of .txt files left in ReceivePath is recorded, but no
                // "Ended" entry is written on this path.
                if (IsAlertSystem)
                {
                    ProcessDML objProcessDML = new ProcessDML();

                    DirectoryInfo receiveDI = new DirectoryInfo(ReceivePath);
                    int receiveNoOfFiles = receiveDI.GetFiles("*.txt").Length;

                    objProcessDML.AddEntryInMonitoringDatabase(strSQLiteConn, COMPANYALIAS, 0, IFIToolEXEPath + "/Log/", logFile, "Info", "No. of files in Receive " + receiveNoOfFiles, "0", 0, "FileInspection_IFI", "", "", System.Configuration.ConfigurationSettings.AppSettings["ProjectForAlert"].ToString());

                }

                Application.Exit();
            }
            finally
            {
                // OnApplicationExit is called directly with a null sender and null arguments after
                // success, after a handled failure, and when the catch block itself throws.
                OnApplicationExit(null, null);
            }
        }
    }
}
