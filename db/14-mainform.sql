-- HQ administration and tools: search/test access log, phone country codes, the overtime
-- verifier's entries, and the user's country code (dates, which Datesupport keeps, is in 07-clients.sql).
-- MariaDB, run by db/make-db after 00-core.sql. Conventions as in 00-core.sql.

-- UsageLog.RecordSearch/RecordTestView/...: AccessType is UsageLog.EAccessType; ViewLogs reads it.
CREATE TABLE IF NOT EXISTS searchlog (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_User BIGINT NULL,
    FK_TestSeries BIGINT NULL,
    AccessType INT NOT NULL DEFAULT 0,
    `DateTime` DATETIME NULL,
    Reason VARCHAR(255) NULL,
    Criteria TEXT NULL,
    KEY (AccessType, `DateTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Data_Access.CountryCode: the country list of phone numbers (SendMessage, phone fields).
CREATE TABLE IF NOT EXISTS phone_codes (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Country VARCHAR(100) NULL,
    Abbrev VARCHAR(10) NULL,
    CountryCode VARCHAR(10) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT phone_codes (Country, Abbrev, CountryCode) VALUES
    ('United States', 'US', '1'), ('Canada', 'CA', '1'), ('Mexico', 'MX', '52');

-- The user's own phone country (CountryCode.CountryCodes joins it to phone_codes).
ALTER TABLE users ADD COLUMN IF NOT EXISTS FK_CountryCode BIGINT NULL;

-- App.OvertimeVerifier: one checked pay stub per employee and pay day.
CREATE TABLE IF NOT EXISTS acct_otverifier (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    PayDay DATETIME NULL,
    Annual TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RRate FLOAT NULL,
    RHours FLOAT NULL,
    RPay FLOAT NULL,
    OTHours FLOAT NULL,
    OTRate FLOAT NULL,
    OTPay FLOAT NULL,
    EOTRate FLOAT NULL,
    OT2Hours FLOAT NULL,
    OT2Rate FLOAT NULL,
    OT2Pay FLOAT NULL,
    OT1OT FLOAT NULL,
    OT2OT FLOAT NULL,
    Owed FLOAT NULL,
    HasError TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KEY (FK_Employees, PayDay)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
