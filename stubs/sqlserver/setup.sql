-- Stand-in for SQL Server: what SQL Server has and MariaDB lacks, for the statements the program sends.
CREATE DATABASE IF NOT EXISTS fileinspection;
CREATE DATABASE IF NOT EXISTS sys;
CREATE USER IF NOT EXISTS 'fileinspection'@'127.0.0.1' IDENTIFIED BY 'fileinspection';
GRANT ALL ON fileinspection.* TO 'fileinspection'@'127.0.0.1';

-- sys.procedures and sys.objects: the program's stored procedures (and tables) by name
CREATE OR REPLACE VIEW sys.procedures AS
  SELECT ROUTINE_NAME AS name FROM information_schema.ROUTINES
  WHERE ROUTINE_SCHEMA = 'fileinspection' AND ROUTINE_TYPE = 'PROCEDURE';
CREATE OR REPLACE VIEW sys.objects AS
  SELECT ROUTINE_NAME AS object_id, ROUTINE_NAME AS name, 'P' AS type FROM information_schema.ROUTINES
  WHERE ROUTINE_SCHEMA = 'fileinspection' AND ROUTINE_TYPE = 'PROCEDURE'
  UNION ALL
  SELECT TABLE_NAME, TABLE_NAME, 'U' FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'fileinspection';
GRANT SELECT ON sys.procedures TO 'fileinspection'@'127.0.0.1';
GRANT SELECT ON sys.objects TO 'fileinspection'@'127.0.0.1';

-- OBJECT_ID(N'[dbo].[name]'): an object is known by its name
CREATE OR REPLACE FUNCTION fileinspection.OBJECT_ID(objectName VARCHAR(300)) RETURNS VARCHAR(300) DETERMINISTIC
  RETURN REPLACE(REPLACE(REPLACE(objectName, '[dbo].', ''), '[', ''), ']', '');
