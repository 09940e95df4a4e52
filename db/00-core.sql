-- HQ core tables: servers, server values, users and login, permissions, per-user settings,
-- usage log, MFA (what the data layer, start-up, login and MFA read and write).
-- MariaDB, run by db/make-db in the new database with the option file db/hq.cnf in force.
-- Every table: PK_Index (key, read as Int64), PK_Modified (stamped by NonQuery), PK_User (writer).
-- Types follow what the code's casts expect: keys BIGINT, flags TINYINT UNSIGNED (read as byte),
-- INT where the code casts (int), DATETIME for dates.

CREATE TABLE hq (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Setting VARCHAR(100) NOT NULL,
    Value MEDIUMTEXT NULL,
    URL VARCHAR(1000) NULL,
    FileName VARCHAR(255) NULL,
    Data LONGBLOB NULL,
    UNIQUE KEY (Setting)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Rows the server-settings form updates in place (no value: no newer client is announced).
INSERT hq SET Setting='HQ2CLIENT_CURVERSION';
INSERT hq SET Setting='HQ2CLIENT_MINVERSION';

CREATE TABLE hqservers (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Address VARCHAR(255) NULL,
    Port INT NULL,
    UseSSL TINYINT UNSIGNED NOT NULL DEFAULT 0,
    CanRead TINYINT UNSIGNED NOT NULL DEFAULT 1,
    CanWrite TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    Ordinal_ INT NOT NULL DEFAULT 0,
    SlaveAltAddress VARCHAR(255) NULL,
    VerifySlave TINYINT UNSIGNED NOT NULL DEFAULT 0,
    LastSlaveWarning DATETIME NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Which servers a division, a user or a subnet uses (all NULL: everyone).
CREATE TABLE hqserveraccess (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_HQServers BIGINT NULL,
    FK_Divisions BIGINT NULL,
    FK_Users BIGINT NULL,
    Subnet VARCHAR(45) NULL,
    Active_ TINYINT UNSIGNED NOT NULL DEFAULT 1,
    AsPrimary TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Ordinal INT NOT NULL DEFAULT 0,
    KEY (FK_HQServers)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE divisions (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Prefix VARCHAR(20) NULL,
    Active SMALLINT NOT NULL DEFAULT 1,
    CorpHQ TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Subcontractor TINYINT UNSIGNED NOT NULL DEFAULT 0,
    FK_Agencies BIGINT NULL,
    FK_AuthTypes BIGINT NULL,
    FK_TimeZones BIGINT NULL,
    TimeZoneID VARCHAR(100) NULL,
    CompanyName VARCHAR(255) NULL,
    EIN VARCHAR(20) NULL,
    PSBLicense VARCHAR(50) NULL,
    PRBatchPath VARCHAR(255) NULL,
    Domain VARCHAR(255) NULL,
    PrimaryEmail VARCHAR(255) NULL,
    PrimaryPhone VARCHAR(50) NULL,
    BackgroundColor VARCHAR(50) NULL,
    TitleImageL VARCHAR(255) NULL,
    TitleImageR VARCHAR(255) NULL,
    TitleImageBack VARCHAR(255) NULL,
    BadgeSides TINYINT UNSIGNED NULL,
    BadgeOrient1 TINYINT UNSIGNED NOT NULL DEFAULT 0,
    BadgeOrient2 TINYINT UNSIGNED NOT NULL DEFAULT 0,
    BadgeTemplate1 VARCHAR(255) NULL,
    BadgeTemplate2 VARCHAR(255) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The employee's other divisions (a user's are those of the employee linked to the user).
CREATE TABLE altdivisions (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Divisions BIGINT NULL,
    KEY (FK_Employees)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row a user; LoginName is also the user's MariaDB account (LoginName@'%').
CREATE TABLE users (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    LoginName VARCHAR(80) NULL,
    FullName VARCHAR(255) NULL,
    Email VARCHAR(255) NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    FK_Divisions BIGINT NULL,
    FK_Employees BIGINT NULL,
    UserPassword VARCHAR(255) NULL,
    KEY (LoginName)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Name is a Permissions.k* string; Type holds Permissions.EPermType bits (1 = allow).
CREATE TABLE permissions (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Users BIGINT NULL,
    Name VARCHAR(100) NULL,
    Type INT NOT NULL DEFAULT 0,
    KEY (FK_Users, Name)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Access control lists: Perms bits on an item (Owner, ItemKey) for a user or a division.
CREATE TABLE acl (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Owner INT NULL,
    ItemKey BIGINT NULL,
    FK_Users BIGINT NULL,
    FK_Divisions BIGINT NULL,
    Perms BIGINT NOT NULL DEFAULT 0,
    KEY (Owner, ItemKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Per-user settings (toolbar buttons "TB ...").
CREATE TABLE settings (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Users BIGINT NULL,
    Setting VARCHAR(100) NULL,
    Value BIGINT NULL,
    StringValue TEXT NULL,
    KEY (FK_Users)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE usage_log (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    Action BIGINT NULL,
    DateTime DATETIME NULL,
    Comment TEXT NULL,
    Version VARCHAR(50) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- TOTP second factor: Code is the secret, Device the account it is bound to (NULL: all).
CREATE TABLE user_mfa (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Users BIGINT NULL,
    Code VARCHAR(100) NULL,
    Service INT NOT NULL DEFAULT 0,
    Device VARCHAR(255) NULL,
    DeviceName VARCHAR(255) NULL,
    KEY (FK_Users)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Password reset codes (Owner 9 = user).
CREATE TABLE pwd_reset (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Owner INT NULL,
    OwnerKey BIGINT NULL,
    ResetCode VARCHAR(50) NULL,
    Exp DATETIME NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
