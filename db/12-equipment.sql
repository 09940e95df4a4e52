-- HQ equipment tables: the equipment types of each division and their stock counts, serial numbers
-- (with the phone, vehicle and access-card details of serialized items), check-outs to employees,
-- clients, contracts and sites, the equipment history, and the fleet's maintenance, repair and
-- problem-report entries (what the equipment part's SQL reads and writes; EditEmployee, Badging,
-- Guardsman, VehicleEntry and the action system read them too).
-- MariaDB, run by db/make-db after 00-core.sql. Every table: PK_Index (key, read as Int64),
-- PK_Modified (stamped by NonQuery), PK_User (writer). Keys BIGINT, flags TINYINT UNSIGNED (read as
-- byte), INT where the code casts (int), BIGINT where (long), FLOAT where (float), DOUBLE where
-- (double). Columns that reports add to a SELECT eq_vehicles.* result themselves (Location,
-- StatusDescr) are not columns here: a column of that name would make DataTable.Columns.Add throw.
-- credentials (door access cards) is badging's (11).

-- Equipment types of a division. Quantity is the stock owned, Available what is not checked out.
CREATE TABLE equipment (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Divisions BIGINT NULL,
    FK_EquipmentBase BIGINT NULL,
    Descr VARCHAR(255) NULL,
    AltDescr VARCHAR(255) NULL,
    BaseType BIGINT NOT NULL DEFAULT 0,
    RequiresSN SMALLINT NOT NULL DEFAULT 0,
    Quantity INT NOT NULL DEFAULT 0,
    Available INT NOT NULL DEFAULT 0,
    ReorderLevel INT NOT NULL DEFAULT 0,
    ReorderQty INT NOT NULL DEFAULT 0,
    PrintTag INT NOT NULL DEFAULT 0,
    DefaultCheckout INT NULL,
    DefSel TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Disposable TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Callable TINYINT UNSIGNED NOT NULL DEFAULT 1,
    Cost FLOAT NULL,
    Emp_WeeklyRate FLOAT NULL,
    Client_WeeklyRate FLOAT NULL,
    Notify VARCHAR(255) NULL,
    KEY (FK_Divisions),
    KEY (FK_EquipmentBase)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per serialized item (the VIN of a vehicle, the card number of badge media).
CREATE TABLE serialnumbers (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Equipment BIGINT NULL,
    SerialNumber VARCHAR(255) NULL,
    Disposed TINYINT UNSIGNED NOT NULL DEFAULT 0,
    GM_DeviceID VARCHAR(50) NULL,
    GM_Version INT NULL,
    KEY (FK_Equipment),
    KEY (GM_DeviceID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The phone behind a cell-phone serial number.
CREATE TABLE eq_phones (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_SerialNumbers BIGINT NULL,
    PhoneNumber VARCHAR(50) NULL,
    PrivateID VARCHAR(255) NULL,
    SIM VARCHAR(255) NULL,
    ContractTerm DATETIME NULL,
    KEY (FK_SerialNumbers),
    KEY (PhoneNumber)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The vehicle behind a vehicle serial number (the VIN). Status is Equipment.EVehStatus.
CREATE TABLE eq_vehicles (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_SerialNumbers BIGINT NULL,
    UnitID VARCHAR(50) NULL,
    License VARCHAR(50) NULL,
    Code VARCHAR(50) NULL,
    Registration DATETIME NULL,
    Inspection DATETIME NULL,
    Odometer INT NULL,
    LastOilOdo INT NULL,
    LastOilDate DATETIME NULL,
    LastFuelOdo INT NULL,
    Status INT NOT NULL DEFAULT 0,
    Photo LONGBLOB NULL,
    KEY (FK_SerialNumbers)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The codes of an access card received as badge media.
CREATE TABLE eq_credentials (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_SerialNumbers BIGINT NULL,
    CardCode VARCHAR(50) NULL,
    SiteCode VARCHAR(50) NULL,
    BaseCode VARCHAR(50) NULL,
    KEY (FK_SerialNumbers)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Equipment checked out to one holder (one of the four owner keys), with an optional serial number.
CREATE TABLE eq_checkout (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Equipment BIGINT NULL,
    FK_SerialNumbers BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_Contracts BIGINT NULL,
    FK_Sites BIGINT NULL,
    Date DATETIME NULL,
    Exp DATETIME NULL,
    Quantity INT NOT NULL DEFAULT 0,
    WeeklyRate FLOAT NULL,
    InvDescr VARCHAR(255) NULL,
    KEY (FK_Equipment),
    KEY (FK_SerialNumbers),
    KEY (FK_Employees),
    KEY (FK_Clients),
    KEY (FK_Contracts),
    KEY (FK_Sites)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- What happened to an equipment type (Event is Equipment.EEvents), by whom, for which holder.
CREATE TABLE eq_history (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Equipment BIGINT NULL,
    FK_Users BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_Contracts BIGINT NULL,
    FK_Sites BIGINT NULL,
    Event INT NOT NULL DEFAULT 0,
    Quantity INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    Date DATETIME NULL,
    KEY (FK_Equipment)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Kinds of vehicle repair offered in the maintenance entry.
CREATE TABLE eq_repairtypes (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Descr VARCHAR(255) NULL,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A maintenance or fuel entry of a vehicle (MaintType is Equipment.EMaintenanceType), with the
-- holder it was checked out to at the time.
CREATE TABLE eq_vehmaint (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_EqVehicles BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_Contracts BIGINT NULL,
    FK_Sites BIGINT NULL,
    MaintType INT NOT NULL DEFAULT 0,
    ActionDate DATETIME NULL,
    Odometer BIGINT NULL,
    Summary VARCHAR(255) NULL,
    Vendor VARCHAR(255) NULL,
    InvNumber VARCHAR(50) NULL,
    Amount DOUBLE NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    KEY (FK_EqVehicles)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The repair lines of a maintenance entry (Action is Equipment.EVehActions).
CREATE TABLE eq_vehrepair (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_VehMaint BIGINT NULL,
    FK_VehRepairType BIGINT NULL,
    Action INT NOT NULL DEFAULT 0,
    Quantity FLOAT NULL,
    Amount DECIMAL(12,2) NULL,
    Comments TEXT NULL,
    KEY (FK_VehMaint)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Problems reported with a maintenance entry; FixedBy is the entry that fixed it (NULL while open).
CREATE TABLE eq_vehreport (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_VehMaint BIGINT NULL,
    Descr TEXT NULL,
    FixedBy BIGINT NULL,
    KEY (FK_VehMaint)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tracked dates of an owner (Owner is a PrimaryKey.EOwner number; the Vehicle Manager's dates,
-- contract and badge dates; DatesSupport and ContractDates read and write it). 07-clients.sql and
-- 14-mainform.sql each leave it to the other, so it stands here (IF NOT EXISTS: one copy whichever
-- file makes it first).
CREATE TABLE IF NOT EXISTS dates (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    Name VARCHAR(255) NULL,
    Descr VARCHAR(255) NULL,
    CurrentDate DATETIME NULL,
    UsageCode VARCHAR(50) NULL,
    EventCode INT NOT NULL DEFAULT 0,
    Flags INT NOT NULL DEFAULT 0,
    BuiltIn TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KEY (Owner, OwnerKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
