-- The database of Security, in MariaDB's dialect: MariaDB is what runs behind the SQL Server stand-in
-- (stubs/SqlServer), which hands it the library's T-SQL. Tables, the stored procedures and the function
-- that src/ calls, and the seed rows a fresh database needs.

CREATE TABLE Dept (
  DeptNo varchar(20) NOT NULL PRIMARY KEY,
  DeptName varchar(50) NOT NULL,
  ParentNo varchar(20) NOT NULL DEFAULT '0',
  IsLocked tinyint(1) NOT NULL DEFAULT 0
);

CREATE TABLE Employee (
  EmployeeNo varchar(20) NOT NULL PRIMARY KEY,
  DeptNo varchar(20) NOT NULL DEFAULT '',
  Pwd varchar(32) NOT NULL DEFAULT '',
  EmployeeName varchar(50) NOT NULL DEFAULT '',
  Email varchar(100),
  Mobile varchar(50),
  Duty varchar(50),
  IsMaster tinyint(1) NOT NULL DEFAULT 0,
  Housecode varchar(20),
  ExpireTime datetime NOT NULL DEFAULT '2099-01-01',
  Locked tinyint(1) NOT NULL DEFAULT 0,
  RoleID varchar(50) NOT NULL DEFAULT '',
  PosNum varchar(20),
  DomainAccount varchar(100),
  HigherNO varchar(20) NOT NULL DEFAULT '',
  OrderNO int NOT NULL DEFAULT 0
);

DELIMITER //

-- A top department (ParentNo '0') gets two digits, a sub-department its parent's number plus two digits.
CREATE PROCEDURE ProcDeptInsert(IN DeptName varchar(50), IN ParentNo varchar(20), OUT DeptNo varchar(20))
BEGIN
  SELECT CONCAT(IF(ParentNo = '0', '', ParentNo),
                LPAD(IFNULL(MAX(CAST(SUBSTRING(d.DeptNo, IF(ParentNo = '0', 1, LENGTH(ParentNo) + 1)) AS UNSIGNED)), 0) + 1, 2, '0'))
    INTO DeptNo FROM Dept d WHERE d.ParentNo = ParentNo;
  INSERT INTO Dept(DeptNo, DeptName, ParentNo) VALUES (DeptNo, DeptName, ParentNo);
END //

DELIMITER ;
