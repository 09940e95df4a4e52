-- Documents, document types and templates, the quick list and reviews, annotations, signature
-- forms (templates, sections, items, signed copies, saved signatures), the bug tracker, the
-- password manager, printers and report headers, and the patron kiosk: the tables the documents
-- part's SQL reads and writes (/work/shared/gaps/database.md 3.3, checked against the statements).
-- MariaDB, run by db/make-db after 00-core.sql. Conventions as in 00-core.sql: PK_Index,
-- PK_Modified, PK_User on every table; keys BIGINT, flags TINYINT UNSIGNED, INT where the code
-- casts (int), FLOAT where (float); Owner columns hold PrimaryKey.EOwner numbers.

-- Files filed against any record (Owner/OwnerKey, and a second owner). FileDate is UTC.
CREATE TABLE IF NOT EXISTS documents (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FileName VARCHAR(255) NULL,
    Descr VARCHAR(255) NULL,
    FileDate DATETIME NULL,
    FileData LONGBLOB NULL,
    FK_DocTypes BIGINT NULL,
    FK_Users BIGINT NULL,
    FK_Divisions BIGINT NULL,
    FK_Receivables BIGINT NULL,
    Expiration DATETIME NULL,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0,
    DocOptions INT NOT NULL DEFAULT 0,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    Owner2 INT NULL,
    Owner2Key BIGINT NULL,
    Owner1 INT NULL,
    Owner1Key BIGINT NULL,
    BaseDocKey BIGINT NULL,
    FK_Assignments BIGINT NULL,
    FK_Bids BIGINT NULL,
    FK_BugReports BIGINT NULL,
    FK_Clients BIGINT NULL,
    FK_Contracts BIGINT NULL,
    FK_Employees BIGINT NULL,
    FK_Posts BIGINT NULL,
    FK_Proposals BIGINT NULL,
    FK_Shifts BIGINT NULL,
    FK_Sites BIGINT NULL,
    FK_TestSeries BIGINT NULL,
    KEY (Owner, OwnerKey),
    KEY (Owner2, Owner2Key)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Document types by owner category (0: documents of no record, File > Documents). A signed form
-- is filed under its owner category's "General"; the document windows need at least one type.
CREATE TABLE doctypes (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Category INT NOT NULL DEFAULT 0,
    Descr VARCHAR(255) NULL,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT doctypes SET Category=0, Descr='General';
INSERT doctypes SET Category=1, Descr='General';
INSERT doctypes SET Category=2, Descr='General';
INSERT doctypes SET Category=8, Descr='General';

-- A user's quick list of documents (DocumentsQuickList), with the receivable to preselect.
CREATE TABLE docsql (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Documents BIGINT NULL,
    FK_Users BIGINT NULL,
    FK_Receivables BIGINT NULL,
    KEY (FK_Users)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who reviewed a mandatory document, and when (INSERT ... ON DUPLICATE KEY UPDATE).
CREATE TABLE docreview (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Documents BIGINT NULL,
    FK_User BIGINT NULL,
    ReviewDate DATETIME NULL,
    UNIQUE KEY (FK_Documents, FK_User)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Field templates of the document editor (ToolFieldControl): the fields placed on a document.
CREATE TABLE doctemplates (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    FK_User BIGINT NULL,
    FKRef BIGINT NULL,
    FORef INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE doctemplatefld (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_DocTemplates BIGINT NULL,
    Page BIGINT NOT NULL DEFAULT 0,
    FieldID INT NOT NULL DEFAULT 0,
    FieldName VARCHAR(255) NULL,
    X INT NOT NULL DEFAULT 0,
    Y INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Font VARCHAR(255) NULL,
    KEY (FK_DocTemplates)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Annotations on any record; types can be shared to related records (Options: Annotation.EOptions)
-- and limited to owners through annotation_map.
CREATE TABLE annotation_types (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Options INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE annotation_map (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_AnnotationType BIGINT NULL,
    Owner INT NULL,
    OwnerKey BIGINT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE annotations (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_AnnotationType BIGINT NULL,
    `DateTime` DATETIME NULL,
    ExpDate DATETIME NULL,
    Comments MEDIUMTEXT NULL,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    KEY (Owner, OwnerKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Signature forms. A template (its blank PDF in documents) applies to a category of owners and
-- optionally one owner; its sections are signed one at a time, each setting its SectionMask bit in
-- the signed copy (sig_docs). Items place what goes on the form, in PDF points from the page's top
-- left: ItemType is SigItem.EItemType (1 signature, 2 initials, 3 text, 4 choices from Options
-- "a|b|c", 5 today's date, 6 owner data from DataSource such as "Employee.LastName"), Flags is
-- SigItem.EFlags (1 single choice, 2 choices listed down).
CREATE TABLE sig_templates (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    TemplateName VARCHAR(255) NULL,
    FK_Documents BIGINT NULL,
    Category INT NULL,
    Owner INT NULL,
    OwnerKey BIGINT NULL,
    Required TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Supercedes BIGINT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE sig_templatesections (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_SigTemplate BIGINT NULL,
    Name VARCHAR(255) NULL,
    SectionMask INT NOT NULL DEFAULT 0,
    KEY (FK_SigTemplate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE sig_templateitems (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_SigTemplateSections BIGINT NULL,
    Ordinal INT NOT NULL DEFAULT 0,
    ItemType INT NOT NULL DEFAULT 0,
    Page INT NOT NULL DEFAULT 0,
    X FLOAT NOT NULL DEFAULT 0,
    Y FLOAT NOT NULL DEFAULT 0,
    Width FLOAT NOT NULL DEFAULT 0,
    Height FLOAT NOT NULL DEFAULT 0,
    Options VARCHAR(1000) NULL,
    Flags INT NOT NULL DEFAULT 0,
    DataSource VARCHAR(255) NULL,
    KEY (FK_SigTemplateSections)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE sig_docs (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Documents BIGINT NULL,
    FK_SigTemplate BIGINT NULL,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    SectionMask INT NOT NULL DEFAULT 0,
    DateCompleted DATETIME NULL,
    KEY (Owner, OwnerKey)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Signatures a user saved from the document editor (SigElement).
CREATE TABLE sig_bitmaps (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    BitMap LONGBLOB NULL,
    X INT NOT NULL DEFAULT 0,
    Y INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bug tracker: projects, their modules, reports (Status, Priority, Severity, ClosedCode are
-- DevSupport.Bugs enums) and their notes.
CREATE TABLE bugprojects (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1,
    DefSel TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE bugmodules (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_BugProjects BIGINT NULL,
    Name VARCHAR(255) NULL,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE bugreports (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    BugNum VARCHAR(255) NULL,
    FK_Projects BIGINT NULL,
    FK_Modules BIGINT NULL,
    Status INT NOT NULL DEFAULT 0,
    Priority INT NOT NULL DEFAULT 0,
    Severity INT NOT NULL DEFAULT 0,
    ReportedBy BIGINT NULL,
    ReportDate DATETIME NULL,
    AssignedTo BIGINT NULL,
    Descr VARCHAR(255) NULL,
    Details MEDIUMTEXT NULL,
    ClosedCode INT NOT NULL DEFAULT 0,
    ClosedDate DATETIME NULL,
    ClosedBy BIGINT NULL,
    FixedVers VARCHAR(255) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE bugnotes (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_BugReports BIGINT NULL,
    Notes MEDIUMTEXT NULL,
    KEY (FK_BugReports)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Shared passwords (PasswordMgr); who sees what is in acl (ePassword).
CREATE TABLE passwords (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Name VARCHAR(255) NULL,
    Descr VARCHAR(255) NULL,
    URL VARCHAR(1000) NULL,
    Username VARCHAR(255) NULL,
    Password VARCHAR(255) NULL,
    OtherInfo MEDIUMTEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Printer choices stored in the database (Printer.SavePrinter/LoadPrinter), as JSON.
CREATE TABLE printers (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    PrinterName VARCHAR(255) NULL,
    SerializedPrinter MEDIUMTEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The header of printed reports, for a user, a division, or everyone (both NULL). Logo size in
-- inches.
CREATE TABLE reportheader (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Users BIGINT NULL,
    FK_Divisions BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    Address MEDIUMTEXT NULL,
    Logo LONGBLOB NULL,
    LogoWidth FLOAT NOT NULL DEFAULT 0,
    LogoHeight FLOAT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Patron kiosk: the nine request buttons (Index 0-8 for Shift+F1..F9) for a user or everyone, the visitor screen's
-- messages, and staff start/stop requests for a day (Command: PatronController.EPatronCmds).
CREATE TABLE patron_notifications (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_User BIGINT NULL,
    `Index` INT NOT NULL DEFAULT 0,
    Active TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Purpose VARCHAR(255) NULL,
    SMS VARCHAR(1000) NULL,
    ShowInMenu TINYINT UNSIGNED NOT NULL DEFAULT 0,
    MenuText MEDIUMTEXT NULL,
    SingleShot TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Audio LONGBLOB NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE patron_messages (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_User BIGINT NULL,
    Display VARCHAR(255) NULL,
    Message MEDIUMTEXT NULL,
    DefaultPos INT NOT NULL DEFAULT 0,
    StartTime TIME NULL,
    EndTime TIME NULL,
    Audio LONGBLOB NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS patron_cmds (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    FK_Employees BIGINT NULL,
    Command TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RelevantDate DATETIME NULL,
    UNIQUE KEY (FK_Employees, RelevantDate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
