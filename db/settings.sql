-- The plainest working settings: every SETTINGS row startProcess reads, its folders under the
-- work folder @work, the exe folder @exe, the file type control ids, and one sample distributor.
-- Loaded with INSERT IGNORE, so rows changed since stay as they are.
INSERT IGNORE INTO SETTINGS (ID, NAME) VALUES
  ('COMPANYALIAS', 'TORVOLOR'),
  ('IFIToolEXEPath', @exe),
  ('FIRSTSPLITIMP', 'false'),
  ('ApplyCutOffDateDiffImport', 'false'),
  ('LOGFILEMAILID', 'errorlog@localhost'),
  ('ADUNKLimit', '25'),
  ('PRUNKLimit', '25'),
  ('DateFormat', 'dd/MMM/yyyy'),
  ('ApprovalRequired', 'false'),
  ('IsDifferentialImport', 'true'),
  ('CMP_PRIMARYFILE', 'CMPPRIMARYFILE'),
  ('CALLREJECTEDFILEMAILPROC', 'FALSE'),
  ('IsTemplateImporting', 'true'),
  ('InactiveDistributors', 'false'),
  ('IsCreateZipForMailData', 'false'),
  ('IsCustomerLinkWithoutLocation', 'false'),
  ('IsAlertSystem', 'false'),
  ('IMPORTINGPROCESS', '0'),
  ('RECEIVEFOLDERPATH', CONCAT(@work, '/receive')),
  ('IMPORTPATH', CONCAT(@work, '/import')),
  ('NONFWHCPATH', CONCAT(@work, '/nonfwhc')),
  ('InspectedFilePath', CONCAT(@work, '/inspected')),
  ('PeriodRejectedDiffPath', CONCAT(@work, '/periodrejecteddiff')),
  ('PeriodRejectedOldPath', CONCAT(@work, '/periodrejectedold')),
  ('RECEIVEPATH', CONCAT(@work, '/receivefinal')),
  ('SAPLMAILERPATH', CONCAT(@work, '/mailer')),
  ('RejectedFilePath', CONCAT(@work, '/rejected')),
  ('TemplateImportPath', CONCAT(@work, '/template')),
  ('InactiveDistributorPath', CONCAT(@work, '/inactive')),
  ('MovedReceiveIncompleteSets', CONCAT(@work, '/incompletesets')),
  ('MovedClosingStockFiles', CONCAT(@work, '/closingstock')),
  ('MovedOtherFiles', CONCAT(@work, '/otherfiles')),
  ('MovedBlankFiles', CONCAT(@work, '/blankfiles')),
  ('MailUploadedData', CONCAT(@work, '/mailuploaded')),
  ('BACKUPTXTPATH', CONCAT(@work, '/backuptxt'));

INSERT IGNORE INTO FileTypeMaster (ID, ControlId) VALUES (1, 'CSV'), (2, 'txt');

INSERT IGNORE INTO PDistributor (DistributorId, ERPCode, Distributor, IsActive) VALUES
  ('000000000000001', 'D001', 'Sample Distributor', 'true');
INSERT INTO DistributorFileTypeSettings (DistributorId, FileType, FileExtension, FileSequence, NamingConvension, NoOfFiles, DateFormat, IsDifferentialImport)
  SELECT '000000000000001', 1, 2, 'PRODUCT,RETAILER,SALE,PURCHASE,ADJUSTMENT,OUTSTANDING,BILL,CLOSINGSTOCK,RETURNS', '2', 9, 'dd/MMM/yyyy', 'true'
  FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM DistributorFileTypeSettings WHERE DistributorId = '000000000000001');
