-- Payroll, accounting and invoicing: charges, invoices and invoice plans, payments and deposits,
-- the internal payroll (pay periods, users, line items), NACHA batches, pay rates, and the outside
-- payroll system's periods and batches that HQ reads. The tables the payroll part's SQL reads and
-- writes (/work/shared/gaps/database.md 3.3, checked against the part's statements and casts).
-- Every table: PK_Index (key, read as Int64), PK_Modified (stamped by NonQuery), PK_User (writer).
-- Types follow the code's casts: keys BIGINT, flags TINYINT UNSIGNED (read as byte), INT where it
-- casts (int), BIGINT where (long), FLOAT where (float), DECIMAL where (decimal).
-- sch_emphistory, sch_payrolldata and sch_acctentry (read by PayrollDetails) are scheduling's (08);
-- serialnumbers/eq_credentials (Receive_Creds) belong with the equipment tables.

-- Charges to clients or employees for tests, badges and other services (invoiced or paid).
CREATE TABLE IF NOT EXISTS charges (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Clients` BIGINT NULL,
    `FK_Divisions` BIGINT NULL,
    `FK_Employees` BIGINT NULL,
    `ChargeAmount` DECIMAL(12,2) NULL,
    `ChargeType` BIGINT NOT NULL DEFAULT 0,
    `Comments` MEDIUMTEXT NULL,
    `Comments2` VARCHAR(255) NULL,
    `Options` INT NOT NULL DEFAULT 0,
    `OrderDate` DATETIME NULL,
    `Paid` TINYINT UNSIGNED NOT NULL DEFAULT 0,
    `Reference` BIGINT NULL,
    `RefOwner` INT NOT NULL DEFAULT 0,
    `Voided` TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KEY (`FK_Clients`),
    KEY (`OrderDate`),
    KEY (`Reference`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Invoices of a client (and contract) over a period; Status is Invoice.EStatus.
CREATE TABLE IF NOT EXISTS invoices (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Clients` BIGINT NULL,
    `FK_Contracts` BIGINT NULL,
    `FK_InvoicePlan` BIGINT NULL,
    `EndDate` DATETIME NULL,
    `InvoiceDate` DATETIME NULL,
    `Number` VARCHAR(255) NULL,
    `StartDate` DATETIME NULL,
    `Status` INT NOT NULL DEFAULT 0,
    KEY (`FK_Clients`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The charges on an invoice.
CREATE TABLE IF NOT EXISTS invoice_items (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Charges` BIGINT NULL,
    `FK_Invoices` BIGINT NULL,
    `FK_Payments` BIGINT NULL,
    `Status` BIGINT NOT NULL DEFAULT 0,
    KEY (`FK_Charges`),
    KEY (`FK_Invoices`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Status changes of an invoice.
CREATE TABLE IF NOT EXISTS invoice_log (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Invoices` BIGINT NULL,
    `FK_Users` BIGINT NULL,
    `LogDate` DATETIME NULL,
    `StatusCode` INT NOT NULL DEFAULT 0,
    KEY (`FK_Invoices`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- How invoices are built and sent; ScopeOwner/ScopeOwnerKey: the client (2) or contract (3) it is offered for.
CREATE TABLE IF NOT EXISTS invoice_plans (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `Active` TINYINT UNSIGNED NOT NULL DEFAULT 0,
    `Name` VARCHAR(255) NULL,
    `Options` INT NOT NULL DEFAULT 0,
    `ScopeOwner` INT NOT NULL DEFAULT 0,
    `ScopeOwnerKey` BIGINT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Documents sent with each charge of a plan, in Ordinal order (ChargeOption.EChargeOptionType).
CREATE TABLE IF NOT EXISTS invoice_plancharges (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_InvoicePlans` BIGINT NULL,
    `FK_TestFringeTypes` BIGINT NULL,
    `Options` INT NOT NULL DEFAULT 0,
    `Ordinal` INT NULL,
    `Type` INT NOT NULL DEFAULT 0,
    KEY (`FK_InvoicePlans`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Where a plan sends the invoice: Owner is ChargeOption.EDestinationOptions (user, contact, printer).
CREATE TABLE IF NOT EXISTS invoice_plandests (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_InvoicePlans` BIGINT NULL,
    `Owner` INT NOT NULL DEFAULT 0,
    `OwnerKey` BIGINT NULL,
    KEY (`FK_InvoicePlans`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Payments for charges (and payroll deposits); Type is PaymentInfo.EPaymentType.
CREATE TABLE IF NOT EXISTS payments (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Charges` BIGINT NULL,
    `FK_Divisions` BIGINT NULL,
    `FK_PaymentBy` BIGINT NULL,
    `Amount` DECIMAL(12,2) NOT NULL DEFAULT 0,
    `CheckNo` VARCHAR(255) NULL,
    `Comments` MEDIUMTEXT NULL,
    `DatePaid` DATETIME NULL,
    `DepositBy` BIGINT NULL,
    `DepositStatus` INT NOT NULL DEFAULT 0,
    `FeePaid` DECIMAL(12,2) NULL,
    `FO_PaymentBy` INT NOT NULL DEFAULT 0,
    `IsCopay` TINYINT UNSIGNED NOT NULL DEFAULT 0,
    `PaymentFor` VARCHAR(255) NULL,
    `Type` BIGINT NOT NULL DEFAULT 0,
    KEY (`FK_Charges`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Prepayments (credits) not yet used by a charge.
CREATE TABLE IF NOT EXISTS payments_credits (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Payments` BIGINT NULL,
    KEY (`FK_Payments`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A payment split into parts when part of it was deposited.
CREATE TABLE IF NOT EXISTS payments_splits (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `ChildPayment` BIGINT NULL,
    `ParentPayment` BIGINT NULL,
    KEY (`ChildPayment`),
    KEY (`ParentPayment`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Pay periods of the internal (examiner) payroll; Status is NewPayroll.EStatus.
CREATE TABLE IF NOT EXISTS payrolls (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `PeriodEnd` DATETIME NULL,
    `PeriodStart` DATETIME NULL,
    `Status` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One user in one pay period; Status is PREmployee.EStatus.
CREATE TABLE IF NOT EXISTS payroll_users (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Payrolls` BIGINT NULL,
    `FK_Users` BIGINT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `TotalPay` DECIMAL(12,2) NOT NULL DEFAULT 0,
    KEY (`FK_Payrolls`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Payroll lines of a user in a pay period (exams, hours, manual entries and corrections).
CREATE TABLE IF NOT EXISTS payroll_lineitems (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_OriginalLineItem` BIGINT NULL,
    `FK_Payments` BIGINT NULL,
    `FK_Payrolls` BIGINT NULL,
    `FK_Users` BIGINT NULL,
    `Detail` VARCHAR(255) NULL,
    `Notes` MEDIUMTEXT NULL,
    `EntryDate` DATETIME NULL,
    `Flags` INT NOT NULL DEFAULT 0,
    `Pay` DECIMAL(12,2) NOT NULL DEFAULT 0,
    `RecordType` INT NOT NULL DEFAULT 0,
    `RefKey` BIGINT NULL,
    `RefOwner` INT NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `Value` DECIMAL(12,2) NULL,
    KEY (`FK_Payrolls`),
    KEY (`FK_Users`),
    KEY (`RefKey`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Deposits a user makes of the payments taken in.
CREATE TABLE IF NOT EXISTS payroll_deposits (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_User` BIGINT NULL,
    `Comments` MEDIUMTEXT NULL,
    `DepositDate` DATETIME NULL,
    `ReconciledBy` BIGINT NULL,
    `ReconciledDate` DATETIME NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `Total` DECIMAL(12,2) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The payments in a deposit.
CREATE TABLE IF NOT EXISTS payroll_deposititems (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Deposits` BIGINT NULL,
    `FK_Payments` BIGINT NULL,
    `Amount` DECIMAL(12,2) NOT NULL DEFAULT 0,
    `Detail` VARCHAR(255) NULL,
    `Notes` MEDIUMTEXT NULL,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    KEY (`FK_Deposits`),
    KEY (`FK_Payments`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Direct-deposit (NACHA) records by batch; Status is NACHAManager.EStatus.
CREATE TABLE IF NOT EXISTS nacha (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Employees` BIGINT NULL,
    `BatchID` VARCHAR(255) NULL,
    `Amount` DECIMAL(12,2) NULL,
    `Account` VARCHAR(255) NULL,
    `Routing` VARCHAR(255) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    KEY (`BatchID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Pay and bill rates by contract, site, post, shift or assignment from an effective date (PayRates).
CREATE TABLE IF NOT EXISTS sch_payrates (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Assignments` BIGINT NULL,
    `FK_Contracts` BIGINT NULL,
    `FK_Posts` BIGINT NULL,
    `FK_Shifts` BIGINT NULL,
    `FK_Sites` BIGINT NULL,
    `EffDate` DATETIME NULL,
    `BBaseRate` FLOAT NULL,
    `BUseOvertimeRate` TINYINT UNSIGNED NULL,
    `BOTRate` FLOAT NULL,
    `BUseHolidayRate` TINYINT UNSIGNED NULL,
    `BHolRate` FLOAT NULL,
    `BillingOptions` BIGINT NOT NULL DEFAULT 0,
    `WBaseRate` FLOAT NULL,
    `WUseOvertimeRate` TINYINT UNSIGNED NULL,
    `WOTRate` FLOAT NULL,
    `WUseHolidayRate` TINYINT UNSIGNED NULL,
    `WHolRate` FLOAT NULL,
    `UseGeneralBreaks` TINYINT UNSIGNED NULL,
    `GenBreaksQty` INT NULL,
    `GenBreaksDur` INT NULL,
    `GenBreaksPay` TINYINT UNSIGNED NULL,
    `GenBreaksBill` TINYINT UNSIGNED NULL,
    `UseMealBreaks` TINYINT UNSIGNED NULL,
    `MealBreaksQty` INT NULL,
    `MealBreaksDur` INT NULL,
    `MealBreaksPay` TINYINT UNSIGNED NULL,
    `MealBreaksBill` TINYINT UNSIGNED NULL,
    `SickHours` FLOAT NULL,
    `SickPeriod` INT NULL,
    `UseVacation` TINYINT UNSIGNED NULL,
    `UsePTO` TINYINT UNSIGNED NULL,
    `HolWorkBefore` TINYINT UNSIGNED NULL,
    `HolWorkAfter` TINYINT UNSIGNED NULL,
    KEY (`FK_Contracts`),
    KEY (`FK_Sites`),
    KEY (`FK_Posts`),
    KEY (`FK_Shifts`),
    KEY (`FK_Assignments`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Payroll periods of the outside payroll system (filled by its import; read here).
CREATE TABLE IF NOT EXISTS acct_payroll (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `Comments` MEDIUMTEXT NULL,
    `EndDate` DATETIME NULL,
    `PayDay` DATETIME NULL,
    `StartDate` DATETIME NULL,
    `Status` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Batches of an outside payroll period by division (filled by its import; read here).
CREATE TABLE IF NOT EXISTS acct_prbatches (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `FK_Divisions` BIGINT NULL,
    `FK_Payroll` BIGINT NULL,
    `Name` VARCHAR(255) NULL,
    `PRTransDate` DATETIME NULL,
    KEY (`FK_Payroll`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Billing periods (filled by the billing import; read by the event server).
CREATE TABLE IF NOT EXISTS acct_billing (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    `Comments` MEDIUMTEXT NULL,
    `EndDate` DATETIME NULL,
    `StartDate` DATETIME NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
