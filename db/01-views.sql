-- Views part: the texts CTranslator reads and writes (src/CTranslator.cs) and the languages
-- CLang lists (src/Language.cs). Columns PK_Index/PK_Modified/PK_User as everywhere (NonQuery
-- stamps PK_Modified and PK_User on every write).

-- One text in one language. Keyed by a record (Owner + OwnerKey, and Field for one column of
-- it) or by a text (Owner + TextKey; enum values are TextKey 'EnumType.eValue' of Owner 599,
-- eStringLiteral). Lang is the CLang.ELang number, Owner a PrimaryKey.EOwner number.
CREATE TABLE IF NOT EXISTS translations (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    Lang INT NOT NULL,
    Owner INT NOT NULL DEFAULT 0,
    OwnerKey BIGINT NULL,
    Field VARCHAR(64) NULL,
    TextKey VARCHAR(255) NULL,
    TranslatedText MEDIUMTEXT NULL,
    KEY ix_translations_record (Owner, OwnerKey, Lang),
    KEY ix_translations_text (Owner, TextKey, Lang)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The languages offered (read before login); empty means English and Spanish.
CREATE TABLE IF NOT EXISTS translations_lang (
    PK_Index BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PK_Modified TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    PK_User BIGINT NULL,
    LangCode TINYINT UNSIGNED NOT NULL,
    Code VARCHAR(16) NOT NULL,
    Name VARCHAR(255) NOT NULL,
    Deprecated TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
