-- The tables the program reads and writes, and its procedure prUpdateFileImportApproval,
-- for its database (here the MariaDB of the SQL Server stand-in, stubs/sqlserver).
-- Bit columns the program writes as 'true'/'false' and compares with 'true' and 1 are ENUM('true','false').

CREATE TABLE IF NOT EXISTS SETTINGS (
  ID VARCHAR(50) PRIMARY KEY,
  NAME VARCHAR(500));

CREATE TABLE IF NOT EXISTS FileTypeMaster (
  ID INT PRIMARY KEY,
  ControlId VARCHAR(10));

CREATE TABLE IF NOT EXISTS PDistributor (
  DistributorId VARCHAR(15) PRIMARY KEY,
  ERPCode VARCHAR(50),
  Distributor VARCHAR(100),
  IsActive ENUM('true','false'),
  UPCFromTextFile TINYINT DEFAULT 0,
  UnitFromVolume TINYINT DEFAULT 0);

CREATE TABLE IF NOT EXISTS DistributorFileTypeSettings (
  DistributorId VARCHAR(15),
  FileType INT,
  FileExtension INT,
  FileSequence VARCHAR(200),
  NamingConvension VARCHAR(5),
  NoOfFiles INT,
  DateFormat VARCHAR(20),
  DiffCutOffDate DATE,
  IsDifferentialImport ENUM('true','false'));

-- one row per received file version, in the order of EntryInFileWiseHashCode's INSERT ... VALUES
CREATE TABLE IF NOT EXISTS FileWiseHashCode (
  FileName VARCHAR(260),
  HashCode VARCHAR(50),
  DistributorId VARCHAR(15),
  LastImportDate DATETIME,
  FileType VARCHAR(20),
  FileSize VARCHAR(50),
  LM_DBSale DECIMAL(18,4),
  CM_DBSale DECIMAL(18,4),
  LM_FileSale DECIMAL(18,4),
  CM_FileSale DECIMAL(18,4),
  MinDate VARCHAR(11),
  MaxDate VARCHAR(11),
  Approved ENUM('true','false'),
  Rejected ENUM('true','false'),
  WinAppImportTime DATETIME,
  ApprovalTime DATETIME,
  IsDuplicateFile ENUM('true','false'),
  HasPostDatedData ENUM('true','false'),
  RejectedMailTime DATETIME,
  ImportRemarks VARCHAR(500),
  ImportUser VARCHAR(50));

CREATE TABLE IF NOT EXISTS SPLITFILEINFO (
  DISTRIBUTOR VARCHAR(15),
  FILETYPE VARCHAR(5),
  DATE DATE,
  HASHCODE VARCHAR(50),
  DQDeleteData ENUM('true','false'),
  DQSpliteFileInfoEntry ENUM('true','false'),
  DQBackupTXTPathFile ENUM('true','false'),
  DQCopyFileToBackupTxtPath ENUM('true','false'));

CREATE TABLE IF NOT EXISTS PItem (
  ItemId INT PRIMARY KEY,
  BPC INT,
  Volume DECIMAL(18,4));
CREATE TABLE IF NOT EXISTS PItemCompetition LIKE PItem;

CREATE TABLE IF NOT EXISTS ItemLink (
  DistributorId VARCHAR(15),
  Code VARCHAR(50),
  TargetId INT,
  Status VARCHAR(1),
  QuantityInCase TINYINT DEFAULT 0,
  UnitFromVolume TINYINT DEFAULT 0);

CREATE TABLE IF NOT EXISTS Sales (
  DistributorId VARCHAR(15),
  VoucherNumber VARCHAR(50),
  VoucherDate DATE,
  CustomerCode VARCHAR(50),
  ItemCode VARCHAR(50),
  ItemId INT,
  SaleQuantity DECIMAL(18,4),
  FreeQuantity DECIMAL(18,4),
  ChalanNumber VARCHAR(50),
  ChalanDate DATE,
  txtBPC INT,
  PriceToStockiest DECIMAL(18,2));
CREATE TABLE IF NOT EXISTS CompetitionSales LIKE Sales;
CREATE TABLE IF NOT EXISTS OtherTransaction LIKE Sales;
CREATE TABLE IF NOT EXISTS CompetitionOtherTransaction LIKE Sales;

CREATE TABLE IF NOT EXISTS Purchases (
  DistributorId VARCHAR(15),
  VoucherNumber VARCHAR(50),
  VoucherDate DATE,
  SupplierCode VARCHAR(50),
  ItemCode VARCHAR(50),
  ItemId INT,
  PurchaseQuantity DECIMAL(18,4),
  FreeQuantity DECIMAL(18,4),
  BillNumber VARCHAR(50),
  BillDate DATE,
  txtBPC INT,
  PriceToStockiest DECIMAL(18,2));
CREATE TABLE IF NOT EXISTS CompetitionPurchases LIKE Purchases;

-- a new version of a file supersedes the versions of it that still wait for import
CREATE OR REPLACE PROCEDURE prUpdateFileImportApproval(IN pDistributorId VARCHAR(15), IN pFileType VARCHAR(20), IN pHashCode VARCHAR(50), IN pFileName VARCHAR(260))
  UPDATE FileWiseHashCode SET Approved = 'false'
  WHERE DistributorId = pDistributorId AND FileType = pFileType AND FileName = pFileName
    AND HashCode <> pHashCode AND WinAppImportTime IS NULL;
