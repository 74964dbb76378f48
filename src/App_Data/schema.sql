-- The laboratory database: a fresh copy with its tables, stored procedures, seed data and the
-- site's database user. MariaDB stands in for SQL Server. Load it as root: mariadb < schema.sql
DROP DATABASE IF EXISTS labdb;
CREATE DATABASE labdb;
CREATE USER IF NOT EXISTS 'labuser'@'localhost' IDENTIFIED BY 'labpass';
GRANT ALL ON labdb.* TO 'labuser'@'localhost';
USE labdb;

CREATE TABLE tbTestCategory (
  TestCatId INT AUTO_INCREMENT PRIMARY KEY,
  TestCatNm VARCHAR(100) NOT NULL,
  TestCatDescription VARCHAR(500)
);

CREATE TABLE tbTestTypeMaster (
  TestTypeId INT AUTO_INCREMENT PRIMARY KEY,
  TestCatID INT NOT NULL REFERENCES tbTestCategory (TestCatId),
  TestTypeNm VARCHAR(100) NOT NULL,
  TestTypeDescription VARCHAR(500),
  Observation INT,
  Remark INT
);

-- A test of a test type: while one refers to a type, the type cannot be deleted.
CREATE TABLE tbTest (
  TestId INT AUTO_INCREMENT PRIMARY KEY,
  TestTypeId INT NOT NULL,
  TestNm VARCHAR(100) NOT NULL
);

CREATE TABLE tbUser (
  UserId INT AUTO_INCREMENT PRIMARY KEY,
  UserNm VARCHAR(50) NOT NULL UNIQUE,
  Password VARCHAR(50) NOT NULL,
  UserRole VARCHAR(50) NOT NULL
);

CREATE TABLE tbAuditTrail (
  AuditId INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT,
  ActionDate VARCHAR(20),
  ActionCategory INT,
  RecordId INT,
  TableName VARCHAR(100),
  ActionComment INT,
  Status VARCHAR(50)
);

DELIMITER //

-- flag 2: all categories.
CREATE PROCEDURE sp_tbTestCategory(flag INT, TestCatId INT, TestCatNm VARCHAR(100),
  TestCatDescription VARCHAR(500), Quantity INT,
  OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 2 THEN
    SELECT c.TestCatId, c.TestCatNm FROM tbTestCategory c ORDER BY c.TestCatNm;
  END IF;
END //

-- flag 1 insert (ResultId 1 saved, 2 the name exists), 2 list, 3 one by id,
-- 4 delete (ResultId 0 deleted, 1 a test refers to it), 5 update (ResultId 1).
-- OutParaID and OutParaTable name the row for the audit trail.
CREATE PROCEDURE sp_tbTestTypeMaster(flag INT, TestTypeId INT, TestCatID INT,
  TestTypeNm VARCHAR(100), TestTypeDescription VARCHAR(500), Observation INT, Remark INT,
  OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  SET OutParaTable = 'tbTestTypeMaster';
  IF flag = 1 THEN
    IF EXISTS (SELECT 1 FROM tbTestTypeMaster t WHERE t.TestTypeNm = TestTypeNm) THEN
      SET ResultId = '2';
    ELSE
      INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark)
        VALUES (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark);
      SET ResultId = '1', OutParaID = LAST_INSERT_ID();
    END IF;
  ELSEIF flag = 2 OR flag = 3 THEN
    SELECT t.TestTypeId, t.TestCatID, c.TestCatNm, t.TestTypeNm, t.TestTypeDescription,
           t.Observation, t.Remark
      FROM tbTestTypeMaster t JOIN tbTestCategory c ON c.TestCatId = t.TestCatID
     WHERE flag = 2 OR t.TestTypeId = TestTypeId
     ORDER BY t.TestTypeId;
  ELSEIF flag = 4 THEN
    IF EXISTS (SELECT 1 FROM tbTest x WHERE x.TestTypeId = TestTypeId) THEN
      SET ResultId = '1';
    ELSE
      DELETE t FROM tbTestTypeMaster t WHERE t.TestTypeId = TestTypeId;
      SET ResultId = '0', OutParaID = TestTypeId;
    END IF;
  ELSEIF flag = 5 THEN
    UPDATE tbTestTypeMaster t
       SET t.TestCatID = TestCatID, t.TestTypeNm = TestTypeNm,
           t.TestTypeDescription = TestTypeDescription, t.Observation = Observation, t.Remark = Remark
     WHERE t.TestTypeId = TestTypeId;
    SET ResultId = '1', OutParaID = TestTypeId;
  END IF;
END //

CREATE PROCEDURE sp_tbAuditTrail(UserId INT, ActionDate VARCHAR(20), ActionCategory INT,
  RecordId INT, TableName VARCHAR(100), ActionComment INT, Status VARCHAR(50))
BEGIN
  INSERT INTO tbAuditTrail (UserId, ActionDate, ActionCategory, RecordId, TableName, ActionComment, Status)
    VALUES (UserId, ActionDate, ActionCategory, RecordId, TableName, ActionComment, Status);
END //

-- The user whose name and password match, with its role; no row when none does.
CREATE PROCEDURE sp_tbUserLogin(UserNm VARCHAR(50), Password VARCHAR(50))
BEGIN
  SELECT u.UserId, u.UserRole FROM tbUser u WHERE u.UserNm = UserNm AND u.Password = Password;
END //

DELIMITER ;

INSERT INTO tbTestCategory (TestCatNm, TestCatDescription) VALUES
  ('Haematology', 'Blood cells and clotting'),
  ('Biochemistry', 'Chemistry of blood and body fluids'),
  ('Microbiology', 'Cultures and sensitivity');

INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark) VALUES
  (1, 'Complete Blood Count', 'Cell counts and indices', 1, 1),
  (1, 'ESR', 'Erythrocyte sedimentation rate', 1, 0),
  (2, 'Lipid Profile', 'Cholesterol and triglycerides', 1, 1),
  (2, 'Blood Sugar', 'Fasting and post-meal glucose', 0, 0),
  (3, 'Urine Culture', 'Culture and sensitivity of urine', 0, 1);

INSERT INTO tbTest (TestTypeId, TestNm) VALUES (1, 'Haemoglobin');

INSERT INTO tbUser (UserNm, Password, UserRole) VALUES ('admin', 'admin123', 'Admin');
