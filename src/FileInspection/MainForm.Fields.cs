using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Net.Mail;

using MonitoringProcess;

using FileInspectionLibrary;

namespace FileInspection
{
    public partial class MainForm : Form
    {

       
        #region Class Global Variables
      
        /// <summary>
        /// Static, so a subscriber attached through any MainForm instance receives it.
        /// </summary>
        public static event EventHandler ApplicationExit;

        static System.IO.FileStream writer;
        System.IO.StreamWriter streamWriter;
        System.IO.StreamReader r;
        /// <summary>
        /// Set to the encoding the reader reports after a file has been read for hashing.
        /// </summary>
        System.Text.Encoding _Detected;
        TripleDES tdes = new TripleDESCryptoServiceProvider();
        EncryptDecryptSettings enden = new EncryptDecryptSettings();

       
        /// <summary>
        /// Settings are kept as plain text, and an empty string means not set. Checks compare the
        /// text directly: POSTFIXTIMESTAMP is upper-cased and compared with "YES", while
        /// SPLITFILEPERIOD must equal "DAY" exactly, case included.
        /// </summary>
        string IMPORTAT = "", COMPANYALIAS = "", DIST_ERPCODE = "", DIST_ID = "", CUSTOMER = "", FOLDERPATH = "", NONFWHCPATH = "",
        IFIToolEXEPath = "", ImportPath = "", ReceivePath = "", InspectedFilePath = "", PeriodRejectedDiffPath = "",
        PeriodRejectedOldPath = "", RejectedFilePath = "", ReceiveFinalPath = "", COLUMNSEPARATOR = "", FIELDSEPARATOR = "", strMonitoringExePath = "",
        SAPLMAILERPATH = "", ITEM = "", PURCHASE = "", SALES = "", OTHERTRNS = "", DATEFORMATVERIFY = "", DATEVERIFY = "", FINYEARMONTH = "", WHOLEFILEFOLDERPATH = "",
        TemplateImportPath = "", POSTFIXTIMESTAMP = "", InactiveDistributorPath = "", strBACKUPTXTPATH = "", VERIFYNUMERIC = "", FILENAMING = "", TOTALFILES = "",
        VERIFYINTEGER = "", SPLITFILEPERIOD = "", FILETYPE = "", FILEEXTENSION = "", DISTDATEFORMAT = "", VERIFYDECIMAL = "", VERIFIEDFOLDERPATH = "", CHECKFILESEQUENCE = "", CHECKFILESEQUENCEDIST = "",
        DATEPERIOD = "", MailErrorBody = "", SENDMAILFLAG = "", CHECKBYPRODUCT = "", YEAREXTENSION = "", SMTPSERVER = "", SMTPSERVERPORT = "", SMTPUSERID = "", SMTPPWD = "", TOEMAILID = "",
        DUPLICATEVOUCHERCHECK = "", POSTDATECHECK = "";

        /// <summary>
        /// validName is passed on unchanged to splitFileDaywiseNewNaming when a file is split by
        /// day.
        /// </summary>
        string validName = "", strMissingFolders = "", strMissingSettings = "";
        string ClientAlias = "";


        bool flagAD = false; //True if Admin Details Control is visible else False.
        bool flagPR = false; //True if Product Details Control is visible else False.
        bool flagDN = false; //True if Distributor New Details Control is visible else False.
        bool flagIN = false; //True if Inspect New Control is visible else False.
        bool flagOT = false; //True if Outstandings and Others Control is visible else False.
        bool flagBL = false; //True if Bill Wise Control is visible else False.
        bool flagOS = false; //True if Outstanding Control is visible else False.
        bool flagCL = false; //True if Closing Stock Control is visible else False.
        bool flagINReturn = false; //True if Inspect Return Control is visible else False.
        bool flag = false; //used in .CalculateRRENumberColumns(string[],TableColumnInfo, TableColumnInfo, TableColumnInfo)
        bool DataflagIN = false; //True if Change function is implemented in DataGrid for Inspect New Control else False
        bool DataFlagOT = false; //True if Change function is implemented in DataGrid for Outstandings and Others Control else False
        bool flagAllFiles = true;
        bool flagCOMDN = false;
        bool flagAllFoldersExist = true; //True if all the send folders for distributors exist, else False.
        bool flagAllSettings = true; //True if all the essential settings are made, else False.
        bool flagApplyCutOffDateDiff = false; //True if CutOffDateDiff is to be considered and importing differential files else False.
        #region IFIVersion
        //let us consider values equal to zero indicates <, greater than zero means >, equal to zero means == for columns of a table,
        //but for now, we follow the above rule only to the columns of Outstanding and Others table and Outstanding Bill Wise table

        string[] strArrVERIFYNUMERIC; //to hold different values of VERIFYNUMERIC from IFISettings.ini -- > INSPECT --> VERIFYNUMERIC.
        //said that above variable is to hold the key-value pair like ColumnName=Zero i.e. VERIFYNUMERIC={VALUE,QTY}=||{CLBAL,OPBAL}
        string[] strArrDATEFORMATVERIFY; //to hold different values of DATEFORMATVERIFY from IFISettings.ini -->INSPECT--> DATEFORMATVERIFY.
        //said that above variable is to hold the key-value pair like ColumnName=18/17/2011 i.e. DATEFORMATVERIFY={BILLDATE} =18/17/2011.
        string[] strArrValidDates; //to hold different values of VALIDDATES from IFISettings.ini -- > INSPECT's to date.
        //said that above variable is to hold the key-value pair like ColumnName=07/31/2010 i.e. VALIDDATES={BILLDATE,INVDATE,PARTYINVDATE}=07/31/2010.
        string[] strArrFileSequence; //holds FILENAMING in ifisettings.ini for different distributors -- > INSPECT 
        string[] strArrFileSequenceDist; //holds CHECKFILESEQUENCEDIST in dist.ini for the distributor -- > INSPECT 
        string[] strArrVERIFYINTEGER; //to hold different values of VERIFYINTEGER from IFISettings.ini --> INSPECT --> VERIFYINTEGER.
        //said that above variable is to hold the key-value pair like ColumnName=Integer i.e. VERIFYINTEGER={OPBAL,CLBAL}=Integer.
        string[] strArrDATEVERIFY; //to hold different values of DATEVERIFY from IFISettings.ini --> INSPECT --> DATEVERIFY.
        //said that above variable is to hold the key-value pair like ColumnName=dd/yy/yyyy i.e. DATEVERIFY={BILLDATE}=dd/yy/yyyy.
        string[] strArrVERIFYDECIMAL; //to hold different values of VERIFYDECIMAL from IFISettings.ini -- > INSPECT --> VERIFYDECIMAL.
        //said that above variable is to hold the key-value pair like ColumnName=Decimal i.e. VERIFYDECIMAL={OPBAL,CLBAL}=Decimal.
        #endregion
        int noOfFiles = 0;

        System.IO.DirectoryInfo di;
        //Reading text file, converting into DataTable and inserting that row in to database table.
        TextToDataTable txtToDt = new TextToDataTable(); //To convert text to datatable and insert in to MySql Table.
              
        DataTable dtXML = new DataTable();//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)        
        DataTable dtDistXML = new DataTable();//holds contents from XML
        /// <summary>
        /// Layout tables per file type. EntryInFileWiseHashCode picks one by type code when
        /// splitting, and "IN" and "OT" share dtXMLSales.
        /// </summary>
        DataTable dtXMLRetailer;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)        
        DataTable dtXMLProduct;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLSales;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLPurchase;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLOtherTrans;
        DataTable dtXMLOutstanding;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLBill;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLClosingStock;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLReturn;//to hold the contents from Dist.XML file(d:\FileInspection\Distributors\[dist]\dist.XML)
        DataTable dtXMLCompanyPurchase;

        DataSet dsXML = new DataSet();//to create a dataset of whole XML
        DataSet dsDistXML = new DataSet();//to create a dataset of whole Dist.XML
       
        OdbcConnection conn;
        /// <summary>
        /// EntryInFileWiseHashCode runs every FileWiseHashCode query on conn1. It must be assigned
        /// before that call; it is only opened there when closed.
        /// </summary>
        OdbcConnection conn1;       
        
        string ConString = "";
      
        string newPageCharacter = "\x1B" + "W";//initializing the NewPage character

        //If true audit log file is created or else (350 mb)
        bool firstSplitImport = false;
        /// <summary>
        /// Decides whether new FileWiseHashCode rows go in with Approved 'false' (waiting for
        /// approval) or 'true'.
        /// </summary>
        bool IsApprovalRequired = false;
        //If true differential files are checked
        bool IsDifferentialImport = false;
        //If true box in left side in indentify contains two check boxs.
        bool IsPostDatedData = false;
        //If true does checks for template importing.
        bool IsTemplateImporting = false;
        //If true does not consider further processing and moves the files to InactiveDistributorsPath.
        bool InactiveDistributors = false;
        bool IsAlertSystem = false;        
        bool IsCreateZipForMailData = false;
        bool IsCustomerLinkWithoutLocation = false;


        String emailIdFromSettings = "";//emailID copied from distributor detail whihc is in SapBusinessOne D/B.
        String distName = "";//distributor name. copie db distribuotor detail whihc is in SAPBUsinessOne D/B.
       
        string strCMP_PRIMARYFILE = "";   
        //file search path form CUSTMASTER table with cond. CMP_TYPE=PRIMARYFILE

        string CALLREJECTEDFILEMAILPROC = "";
        //used only when Flag  - IsAlertSystem is true;//field from ifi_fileinspectionsettings.
        string strIMPORTINGPROCESS = "";//>>FALSE - Direct importing >>TRUE - Staging importing

        int intADUNKLimit = 25;
        int intPRUNKLimit = 25;        

        DataTable dtPRODUCT;
        DataTable dtRETAILER;
        DataTable dtSALES;
        DataTable dtBILL;
        DataTable dtOUTSTANDING;
        DataTable dtRETURN;
        DataTable dtCLOSINGS;

        string workingDirectory = "";
        string settingsFilePath = "";
        string distFilePath = "";

        string strServerdateFormat = "";
        string strDistDateFormat = "";
        string strDiffCutOffDate = "";// The last date to which differential data was imported for distributor
        /// <summary>
        /// Day, three-letter month name and four-digit year. Min and max file dates are spliced
        /// into SQL in this form. Where it is applied without InvariantCulture, the month name
        /// follows the current culture.
        /// </summary>
        string strCommonDateFormat = "dd/MMM/yyyy";
        /// <summary>
        /// Starts true. Day-wise splitting of changed files only runs while it stays true.
        /// </summary>
        bool returnPeriodFlag = true;
        bool isDiffImportDist = false;
        bool isFileForDiff = false;
        bool isFileForOld = false;
        /// <summary>
        /// When true, EntryInFileWiseHashCode writes nothing to FileWiseHashCode and only moves the
        /// file.
        /// </summary>
        bool isNonFWHCImportStart = false;
        bool isDuplicateFile = false;
        /// <summary>
        /// Collects rejected files as "distName:type,type,", with each distributor name added once.
        /// </summary>
        string strNotificationMessage = string.Empty;//for sms details
        string MovedReceiveIncompleteSets = string.Empty;//for TORVOLORMailer
        string MovedClosingStockFiles = string.Empty;//for TORVOLORMailer
        string MovedOtherFiles = string.Empty;//for TORVOLORMailer
        string MailUploadedData = string.Empty;//for TORVOLORMailer
        string MovedBlankFiles = string.Empty;//for TORVOLORMailer && FW-HC Monitoring

        /// <summary>
        /// DateTime.MinValue until a file period is assigned.
        /// </summary>
        DateTime FileStartDate = default(DateTime);
        DateTime FileToDate = default(DateTime);

        /// <summary>
        /// DataTable to hold ProcessMonitoringDetail
        /// </summary>
        DataTable dtProcMonitoringdetails = new DataTable();

        /// <summary>
        /// stores process monitoring details
        /// </summary>
        string strProcessMonitoringCSVPath = "";

        /// <summary>
        /// Log file name
        /// </summary>
        string logFile = @"/InspectionLog_" +  DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

        string strSQLiteConn = string.Empty;
         
        /// <summary>
        /// Read during field initialization, before the constructor body runs. A missing
        /// SqlConnectionString key gives null, and ToString then throws, so the form cannot be
        /// created.
        /// </summary>
        string sqlConString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
        string[] fileList;

        #endregion

        #region usercreated instances
        
        GenericLogger genericLogger = new GenericLogger("TORVOLOR", "FileInspection", 37);
        IFICommonClass ifiCommonClass = new IFICommonClass();

        /// <summary>
        /// Holds full paths built as FOLDERPATH + "/" + filename. Removals use that exact form, so
        /// entries built any other way are never removed.
        /// </summary>
        List<string> list;
        
        #endregion

        #region Main Form Load

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Processing starts from Load rather than the constructor, so the designer controls
        /// already exist when startProcess runs.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            startProcess();
        }
        #endregion
        
    }
 
}
