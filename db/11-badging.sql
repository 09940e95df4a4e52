-- HQ badging tables: badges and badge types, client authorizations, the active list and its
-- flags, badge appointments, outside lists, background-check sites and logins, the OFAC SDN
-- list, door entry-control points and credentials (what the badging part's SQL reads and writes).
-- MariaDB, run by db/make-db after 00-core.sql. Every table: PK_Index (key, read as Int64),
-- PK_Modified (stamped by NonQuery), PK_User (writer). Keys BIGINT, flags TINYINT UNSIGNED
-- (read as byte), INT where the code casts (int), BIGINT where it casts (long).

CREATE TABLE badgetypes (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_TestTypes BIGINT NULL,
    Descr VARCHAR(255) NULL,
    Comments TEXT NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    Sides INT NOT NULL DEFAULT 0,
    Template1 VARCHAR(255) NULL,
    Template2 VARCHAR(255) NULL,
    Orient_1 TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Orient_2 TINYINT UNSIGNED NOT NULL DEFAULT 0,
    UseExplanation TINYINT UNSIGNED NOT NULL DEFAULT 0,
    IncludeSub TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ReportFaxTo VARCHAR(255) NULL,
    DefAltClient BIGINT NULL,
    DefColor INT NULL,
    DefExpDur INT NULL,
    DefExpUnits TINYINT UNSIGNED NULL,
    DefBillToSub TINYINT UNSIGNED NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A client's authorization to have badges of one type made (expiry, colour, billing, pre-issue).
CREATE TABLE badge_clientauth (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_Contracts BIGINT NULL,
    FK_BadgeTypes BIGINT NULL,
    DefAltClient BIGINT NULL,
    EffectiveDate DATETIME NULL,
    Suspended TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Prepay TINYINT UNSIGNED NOT NULL DEFAULT 0,
    SendFiles TINYINT UNSIGNED NOT NULL DEFAULT 0,
    BillToSub TINYINT UNSIGNED NOT NULL DEFAULT 0,
    UseExplanation TINYINT UNSIGNED NOT NULL DEFAULT 0,
    IncludeSub TINYINT UNSIGNED NOT NULL DEFAULT 0,
    CanPreIssue TINYINT UNSIGNED NOT NULL DEFAULT 0,
    AllowAltTextOverride TINYINT UNSIGNED NOT NULL DEFAULT 0,
    AltText TEXT NULL,
    Comments TEXT NULL,
    Color INT NULL,
    ExpDur INT NULL,
    ExpUnits TINYINT UNSIGNED NULL,
    KEY (FK_Clients)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who gets the badge reports of an authorization (an e-mail address or a fax number).
CREATE TABLE badge_reportvia (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_ClientAuth BIGINT NULL,
    FK_Emails BIGINT NULL,
    FK_PhoneNums BIGINT NULL,
    KEY (FK_ClientAuth)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Status holds Badges.EStatus (read as long).
CREATE TABLE badges (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_AltClient BIGINT NULL,
    FK_ClientAuth BIGINT NULL,
    FK_BadgeTypes BIGINT NULL,
    FK_Tests BIGINT NULL,
    FK_TestTypes BIGINT NULL,
    FK_RenewedFrom BIGINT NULL,
    BadgeNum VARCHAR(50) NULL,
    Status BIGINT NOT NULL DEFAULT 0,
    AltTextBadge VARCHAR(255) NULL,
    Comments TEXT NULL,
    IssueDate DATETIME NULL,
    Expiration DATETIME NULL,
    PickUpDate DATETIME NULL,
    LastPickupNotice DATETIME NULL,
    KEY (FK_Employees),
    KEY (FK_Clients),
    KEY (BadgeNum)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The active list: people and badges being worked on, per division; FK_Users is the claim,
-- Flags the set bits of badge_alflags.Index.
CREATE TABLE badge_activelist (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Badges BIGINT NULL,
    FK_Divisions BIGINT NULL,
    FK_Users BIGINT NULL,
    Flags INT NOT NULL DEFAULT 0,
    KEY (FK_Employees),
    KEY (FK_Badges)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Active-list flags (entered by hand): Index is the bit in badge_activelist.Flags (0-30);
-- colours are packed ARGB. The badging window loads Scope 0 and 1.
CREATE TABLE badge_alflags (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `Index` TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL,
    Descr VARCHAR(255) NULL,
    Scope INT NOT NULL DEFAULT 0,
    DefHide TINYINT UNSIGNED NOT NULL DEFAULT 0,
    IsError TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ClientVis TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ForeColor INT NULL,
    BackColor INT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- The polygraph exam window's own flag (Polygraphs.ManageExam reads key 17).
INSERT INTO badge_alflags SET PK_Index=17, `Index`=17, Name='Checklist Incomplete', Scope=2, IsError=1;

-- Reasons offered when a badge is reprinted (entered by hand).
CREATE TABLE badge_reprintopts (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Reason VARCHAR(255) NULL,
    BillClient TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Badge appointments: Owner/OwnerKey the client (or none for a time block), Status
-- Tests.EBadgeScheduleStatus.
CREATE TABLE badge_schedule (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    ApptStart DATETIME NOT NULL,
    ApptEnd DATETIME NOT NULL,
    Task VARCHAR(255) NULL,
    Status INT NOT NULL DEFAULT 0,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    FK_Divisions BIGINT NULL,
    FK_Contract BIGINT NULL,
    BadgeCount INT NOT NULL DEFAULT 0,
    CompBadgeCount INT NULL,
    KEY (ApptStart)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Outside lists (imported CSV files) and their categories.
CREATE TABLE badge_extcat (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE badge_extcatmap (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_BadgeExtCat BIGINT NULL,
    FK_BadgeType BIGINT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE badge_external (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_BadgeExtCat BIGINT NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    FirstName VARCHAR(255) NULL,
    LastName VARCHAR(255) NULL,
    Company VARCHAR(255) NULL,
    Info TEXT NULL,
    RefCode VARCHAR(255) NULL,
    KEY (FK_BadgeExtCat)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Background-check web sites: the login and search form fields BCViewer fills in.
CREATE TABLE bc_sites (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    SiteName VARCHAR(255) NULL,
    FK_TestTypes BIGINT NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    Site_Login VARCHAR(1000) NULL,
    Login_Redirect VARCHAR(1000) NULL,
    Login_RestartText VARCHAR(255) NULL,
    Login_RestartLink VARCHAR(1000) NULL,
    Login_Name VARCHAR(255) NULL,
    Login_Password VARCHAR(255) NULL,
    Field_LoginName VARCHAR(255) NULL,
    Field_LoginPwd VARCHAR(255) NULL,
    Field_LoginOther1 VARCHAR(255) NULL,
    Value_LoginOther1 VARCHAR(255) NULL,
    Cookie_Login VARCHAR(255) NULL,
    Button_Login VARCHAR(255) NULL,
    Login_AgreeCheck VARCHAR(255) NULL,
    Login_AgreeButton VARCHAR(255) NULL,
    Site_Search VARCHAR(1000) NOT NULL DEFAULT '',
    Site_EntryTag VARCHAR(255) NULL,
    StopBodyScript TINYINT UNSIGNED NOT NULL DEFAULT 0,
    SimpleResetOnReSearch TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ResetFieldsAfterSearch TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RemoveCompoundNames TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Field_FName VARCHAR(255) NULL,
    Field_MName VARCHAR(255) NULL,
    Field_LName VARCHAR(255) NULL,
    Field_DOB VARCHAR(255) NULL,
    Field_DOB_Month VARCHAR(255) NULL,
    Field_DOB_Day VARCHAR(255) NULL,
    Field_DOB_Year VARCHAR(255) NULL,
    Field_SSN VARCHAR(255) NULL,
    Field_CompoundSearch VARCHAR(255) NULL,
    Value_CompoundSearch VARCHAR(255) NULL,
    Button_Search VARCHAR(255) NULL,
    Button_Confirm VARCHAR(255) NULL,
    NoRecordInd VARCHAR(255) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A user's own login at a site (FK_Users NULL: shared by everyone).
CREATE TABLE bc_siteusers (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_BCSites BIGINT NULL,
    FK_Users BIGINT NULL,
    Username VARCHAR(255) NULL,
    Password VARCHAR(255) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The OFAC SDN list (entities, aliases, addresses), synced by SDNProcessor.
CREATE TABLE sdn_persons (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    OFAC_EntNum INT NOT NULL,
    Name VARCHAR(500) NULL,
    SDNType VARCHAR(50) NULL,
    Program VARCHAR(255) NULL,
    Title VARCHAR(500) NULL,
    Remarks TEXT NULL,
    KEY (OFAC_EntNum),
    KEY (Name)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE sdn_aliases (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    OFAC_EntNum INT NOT NULL,
    OFAC_AltNum INT NULL,
    AltType VARCHAR(50) NULL,
    Name VARCHAR(500) NULL,
    Remarks TEXT NULL,
    KEY (OFAC_EntNum),
    KEY (Name)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE sdn_addresses (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    OFAC_EntNum INT NOT NULL,
    OFAC_AddNum INT NULL,
    Address VARCHAR(1000) NULL,
    City VARCHAR(255) NULL,
    Country VARCHAR(255) NULL,
    Remarks TEXT NULL,
    KEY (OFAC_EntNum)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Door entry-control points: the door controller is a TCP address and port (this machine in runs).
CREATE TABLE actions_doors (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Divisions BIGINT NULL,
    Descr VARCHAR(255) NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    DoorCode VARCHAR(50) NULL,
    BaseCode VARCHAR(50) NULL,
    SiteCode VARCHAR(50) NULL,
    DoorControllerAddress VARCHAR(255) NULL,
    DoorControllerPort VARCHAR(10) NULL,
    FailType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RelockDelay INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Access cards (credentials) of a person (Owner/OwnerKey) and the doors they open.
CREATE TABLE credentials (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    FK_SerialNumbers BIGINT NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    CardCode VARCHAR(50) NULL,
    CardBaseCode VARCHAR(50) NULL,
    CardSiteCode VARCHAR(50) NULL,
    KEY (OwnerKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE actions_doorusers (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_ActionDoors BIGINT NULL,
    FK_Credentials BIGINT NULL,
    AccessType INT NOT NULL DEFAULT 0,
    BaseCodeAccess VARCHAR(50) NULL,
    SiteCodeAccess VARCHAR(50) NULL,
    KEY (FK_ActionDoors),
    KEY (FK_Credentials)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
