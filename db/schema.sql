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

CREATE TABLE EmployeeLogin (
  LoginID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EmployeeNo varchar(20) NOT NULL,
  ProjectID varchar(50),
  HostName varchar(100),
  IP varchar(50),
  Mac varchar(50),
  LoginTime datetime NOT NULL,
  LogoutTime datetime
);

CREATE TABLE Role (
  RoleID varchar(50) NOT NULL PRIMARY KEY,
  RoleName varchar(50) NOT NULL
);

CREATE TABLE RolePriv (
  RoleID varchar(50) NOT NULL,
  PrivID varchar(20) NOT NULL
);

CREATE TABLE EmployeePrivilege (
  EmployeeNo varchar(20) NOT NULL,
  PrivID varchar(20) NOT NULL,
  PRIMARY KEY (EmployeeNo, PrivID)
);

-- Type: NULL or 1 a function privilege, 4 a data privilege whose Remark holds the query of its choices (Code, Name)
CREATE TABLE Privilege (
  PrivID varchar(20) NOT NULL PRIMARY KEY,
  PrivIntro varchar(100) NOT NULL DEFAULT '',
  IsLock tinyint(1) NOT NULL DEFAULT 0,
  AppId smallint NOT NULL DEFAULT 0,
  Remark varchar(1000) NOT NULL DEFAULT '',
  Type int
);

-- the program names (CodeType 'App') that privileges belong to
CREATE TABLE StatusCodeInfo (
  CodeType varchar(20) NOT NULL,
  CodeNo int NOT NULL,
  CodeDesc varchar(100) NOT NULL,
  PRIMARY KEY (CodeType, CodeNo)
);

CREATE TABLE EmployeeDataPrivilege (
  EmployeeNo varchar(20) NOT NULL,
  PrivID varchar(20) NOT NULL,
  Data varchar(100) NOT NULL
);

CREATE TABLE StoreHouse (
  HouseCode varchar(20) NOT NULL PRIMARY KEY,
  HouseName varchar(50) NOT NULL,
  HouseType tinyint NOT NULL DEFAULT 0,
  ProductType varchar(20),
  IsCancelled tinyint(1) NOT NULL DEFAULT 0
);

CREATE TABLE StorehouseEmployee (
  HouseCode varchar(20) NOT NULL,
  EmployeeNo varchar(20) NOT NULL,
  PRIMARY KEY (HouseCode, EmployeeNo)
);

CREATE TABLE EmployeeSupplier (
  EmployeeNo varchar(20) NOT NULL,
  SupplierId int NOT NULL
);

CREATE TABLE Geter (
  GeterID varchar(20) NOT NULL PRIMARY KEY,
  GeterName varchar(50) NOT NULL,
  HouseCode varchar(20) NOT NULL,
  GeterType int NOT NULL,
  IsCancel tinyint(1) NOT NULL DEFAULT 0
);

INSERT INTO Role(RoleID, RoleName) VALUES ('sysAdmin', 'System administrator');
-- the administrator: password Staff.DEFAULT_PASSWORD ('hello'), as MD5.Encrypt stores it
INSERT INTO Employee(EmployeeNo, EmployeeName, Pwd, RoleID) VALUES ('0001', 'Administrator', '5D41402ABC4B2A76B9719D911017C592', 'sysAdmin');

DELIMITER //

-- A top department (ParentNo '0') gets two digits, a sub-department its parent's number plus two digits.
CREATE PROCEDURE ProcDeptInsert(IN DeptName varchar(50), IN ParentNo varchar(20), OUT DeptNo varchar(20))
BEGIN
  SELECT CONCAT(IF(ParentNo = '0', '', ParentNo),
                LPAD(IFNULL(MAX(CAST(SUBSTRING(d.DeptNo, IF(ParentNo = '0', 1, LENGTH(ParentNo) + 1)) AS UNSIGNED)), 0) + 1, 2, '0'))
    INTO DeptNo FROM Dept d WHERE d.ParentNo = ParentNo;
  INSERT INTO Dept(DeptNo, DeptName, ParentNo) VALUES (DeptNo, DeptName, ParentNo);
END //

-- A new EmployeeNo: the highest number plus one, four digits at least.
CREATE PROCEDURE ProcEmployeeInsertEx(IN DeptNo varchar(20), IN Pwd varchar(32), IN EmployeeName varchar(50),
  IN Email varchar(100), IN Mobile varchar(50), IN Duty varchar(50), IN IsMaster tinyint(1), IN HouseCode varchar(20),
  IN RoleID varchar(50), IN PosNum varchar(20), IN DomainAccount varchar(100), OUT EmployeeNo varchar(20))
BEGIN
  SELECT LPAD(IFNULL(MAX(CAST(e.EmployeeNo AS UNSIGNED)), 0) + 1, 4, '0') INTO EmployeeNo FROM Employee e;
  INSERT INTO Employee(EmployeeNo, DeptNo, Pwd, EmployeeName, Email, Mobile, Duty, IsMaster, Housecode, RoleID, PosNum, DomainAccount)
    VALUES (EmployeeNo, DeptNo, Pwd, EmployeeName, Email, Mobile, Duty, IsMaster, HouseCode, IFNULL(RoleID, ''), PosNum, DomainAccount);
END //

CREATE PROCEDURE ProcEmployeeUpdate(IN EmployeeNo varchar(20), IN DeptNo varchar(20), IN Pwd varchar(32),
  IN EmployeeName varchar(50), IN Email varchar(100), IN Mobile varchar(50), IN Duty varchar(50), IN IsMaster tinyint(1),
  IN HouseCode varchar(20), IN Locked tinyint(1), IN RoleID varchar(50), IN DomainAccount varchar(100))
BEGIN
  UPDATE Employee e SET e.DeptNo = DeptNo, e.Pwd = Pwd, e.EmployeeName = EmployeeName, e.Email = Email,
    e.Mobile = Mobile, e.Duty = Duty, e.IsMaster = IsMaster, e.Housecode = HouseCode, e.Locked = Locked,
    e.RoleID = IFNULL(RoleID, ''), e.DomainAccount = DomainAccount
  WHERE e.EmployeeNo = EmployeeNo;
END //

CREATE PROCEDURE ProcEmployeeUpdateDeliverManEx(IN EmployeeNo varchar(20), IN EmployeeName varchar(50),
  IN Email varchar(100), IN Mobile varchar(50), IN Locked tinyint(1), IN DeptNo varchar(20), IN PosNum varchar(20))
BEGIN
  UPDATE Employee e SET e.EmployeeName = EmployeeName, e.Email = Email, e.Mobile = Mobile, e.Locked = Locked,
    e.DeptNo = DeptNo, e.PosNum = PosNum
  WHERE e.EmployeeNo = EmployeeNo;
END //

-- rs: true when the old password matched and the new one was set
CREATE PROCEDURE ProcEmployeeUpdatePwd(IN EmployeeNo varchar(20), IN OldPwd varchar(32), IN Pwd varchar(32), OUT rs tinyint(1))
BEGIN
  SET rs = EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeNo = EmployeeNo AND e.Pwd = OldPwd);
  UPDATE Employee e SET e.Pwd = Pwd WHERE e.EmployeeNo = EmployeeNo AND e.Pwd = OldPwd;
END //

-- Result (LoginResult): -1 no such unlocked, unexpired account, -2 wrong password, 1 success (the log-in is recorded)
CREATE PROCEDURE ProcEmployeeValidateEx(IN EmployeeNo varchar(20), IN Pwd varchar(32), IN ProjectID varchar(50),
  IN HostName varchar(100), IN IP varchar(50), IN Mac varchar(50), OUT Result int, OUT HouseCode varchar(20),
  OUT EmployeeName varchar(50), OUT IsMaster tinyint(1), OUT DeptNo varchar(20), OUT RoleID varchar(50))
BEGIN
  DECLARE storedPwd varchar(32) DEFAULT NULL;
  SELECT e.Pwd, IFNULL(e.Housecode, ''), e.EmployeeName, e.IsMaster, e.DeptNo, e.RoleID
    INTO storedPwd, HouseCode, EmployeeName, IsMaster, DeptNo, RoleID
    FROM Employee e WHERE e.EmployeeNo = EmployeeNo AND e.Locked = 0 AND e.ExpireTime > NOW();
  IF storedPwd IS NULL THEN
    SELECT -1, '', '', 0, '', '' INTO Result, HouseCode, EmployeeName, IsMaster, DeptNo, RoleID;
  ELSEIF storedPwd <> Pwd THEN
    SELECT -2, '', '', 0, '', '' INTO Result, HouseCode, EmployeeName, IsMaster, DeptNo, RoleID;
  ELSE
    SET Result = 1;
    INSERT INTO EmployeeLogin(EmployeeNo, ProjectID, HostName, IP, Mac, LoginTime)
      VALUES (EmployeeNo, ProjectID, HostName, IP, Mac, NOW());
  END IF;
END //

CREATE PROCEDURE ProcEmployeeValidate(IN EmployeeNo varchar(20), IN Pwd varchar(32), IN ProjectID varchar(50),
  IN HostName varchar(100), IN IP varchar(50), IN Mac varchar(50), OUT Result int, OUT HouseCode varchar(20),
  OUT EmployeeName varchar(50), OUT IsMaster tinyint(1), OUT DeptNo varchar(20))
BEGIN
  DECLARE RoleID varchar(50);
  CALL ProcEmployeeValidateEx(EmployeeNo, Pwd, ProjectID, HostName, IP, Mac, Result, HouseCode, EmployeeName, IsMaster, DeptNo, RoleID);
END //

-- records the log-out of the employee's open log-in
CREATE PROCEDURE ProcEmployeeLogout(IN EmployeeNo varchar(20))
BEGIN
  UPDATE EmployeeLogin l SET l.LogoutTime = NOW() WHERE l.EmployeeNo = EmployeeNo AND l.LogoutTime IS NULL;
END //

CREATE PROCEDURE ProcEmployeePagingByDeptNo(IN DeptNo varchar(20), IN PageSize int, IN PageNo int, OUT Records int, OUT Pages int)
BEGIN
  DECLARE skipped int DEFAULT (PageNo - 1) * PageSize;
  SELECT COUNT(*) INTO Records FROM Employee e WHERE e.DeptNo LIKE CONCAT(DeptNo, '%');
  SET Pages = CEIL(Records / PageSize);
  SELECT * FROM Employee e WHERE e.DeptNo LIKE CONCAT(DeptNo, '%') ORDER BY e.EmployeeNo LIMIT skipped, PageSize;
END //

CREATE PROCEDURE ProcEmployeePaging(IN PageSize int, IN PageNo int, OUT Records int, OUT Pages int)
BEGIN
  CALL ProcEmployeePagingByDeptNo('', PageSize, PageNo, Records, Pages);
END //

CREATE PROCEDURE ProcEmployeeSelectOurDept(IN EmployeeNo varchar(20))
BEGIN
  SELECT d.* FROM Dept d JOIN Employee e ON e.DeptNo = d.DeptNo WHERE e.EmployeeNo = EmployeeNo;
END //

-- team leaders have IsMaster set; their members point at them through HigherNO
CREATE PROCEDURE ProcGetTeamLeaders(IN DeptNo varchar(20))
BEGIN
  SELECT e.EmployeeNo, e.EmployeeName FROM Employee e
  WHERE e.IsMaster = 1 AND e.Locked = 0 AND e.DeptNo LIKE CONCAT(DeptNo, '%') ORDER BY e.EmployeeNo;
END //

CREATE PROCEDURE ProcEmployeeSetTeamLeader(IN EmployeeNo varchar(20))
BEGIN
  UPDATE Employee e SET e.IsMaster = 1, e.HigherNO = '' WHERE e.EmployeeNo = EmployeeNo;
END //

CREATE PROCEDURE ProcEmployeeCancelTeamLeader(IN EmployeeNo varchar(20))
BEGIN
  UPDATE Employee e SET e.IsMaster = 0 WHERE e.EmployeeNo = EmployeeNo;
  UPDATE Employee e SET e.HigherNO = '' WHERE e.HigherNO = EmployeeNo;
END //

CREATE PROCEDURE ProcEmployeeChangeGroup(IN EmployeeNo varchar(20), IN HigherNo varchar(20))
BEGIN
  UPDATE Employee e SET e.HigherNO = HigherNo WHERE e.EmployeeNo = EmployeeNo;
END //

CREATE PROCEDURE ProcStorehouseEmployeeInsert(IN HouseCode varchar(20), IN EmployeeNo varchar(20))
BEGIN
  INSERT IGNORE INTO StorehouseEmployee(HouseCode, EmployeeNo) VALUES (HouseCode, EmployeeNo);
END //

-- inserts or updates a geter; IsNew true when inserted
CREATE PROCEDURE ProcGeterInsertEx(IN GeterID varchar(20), IN GeterName varchar(50), IN HouseCode varchar(20),
  IN GeterType int, OUT IsNew tinyint(1))
BEGIN
  SET IsNew = NOT EXISTS (SELECT 1 FROM Geter g WHERE g.GeterID = GeterID);
  INSERT INTO Geter(GeterID, GeterName, HouseCode, GeterType) VALUES (GeterID, GeterName, HouseCode, GeterType)
    ON DUPLICATE KEY UPDATE GeterName = VALUES(GeterName), HouseCode = VALUES(HouseCode), GeterType = VALUES(GeterType), IsCancel = 0;
END //

CREATE PROCEDURE ProcGeterCancel(IN GeterID varchar(20))
BEGIN
  UPDATE Geter g SET g.IsCancel = 1 WHERE g.GeterID = GeterID;
END //

CREATE PROCEDURE ProcGeterSelectByHouseCodeEx(IN HouseCode varchar(20), IN GeterType int)
BEGIN
  SELECT g.GeterID, g.GeterName FROM Geter g
  WHERE g.HouseCode = HouseCode AND g.GeterType = GeterType AND g.IsCancel = 0 ORDER BY g.GeterID;
END //

CREATE PROCEDURE ProcGeterLastestID(IN HouseCode varchar(20), OUT GeterID varchar(20))
BEGIN
  SELECT IFNULL(MAX(g.GeterID), '') INTO GeterID FROM Geter g WHERE g.HouseCode = HouseCode;
END //

-- the team-leader role ids, comma-separated
CREATE FUNCTION GetTeamLeaderRoles() RETURNS varchar(1000) READS SQL DATA
BEGIN
  RETURN (SELECT IFNULL(GROUP_CONCAT(r.RoleID ORDER BY r.RoleID), '') FROM Role r WHERE r.RoleID LIKE '%TeamLeader');
END //

DELIMITER ;
