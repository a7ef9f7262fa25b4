/*
 * Creates the new DelayedDocumentItem and DelayedDocument tables, then rebuilds DocumentItem,
 * Document and StockItem in SQLite. Each rebuild copies the table into a temporary backup table,
 * drops it, recreates it from an explicit column list and copies the rows back. Afterwards each
 * table holds exactly the listed columns, in the listed order, with the declared types and
 * defaults; anything not listed is gone. Document then gets a new nullable InternalNote column.
 * Every rebuild reads its columns by name, so the migration succeeds only on a database whose
 * tables already have all of them.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017050300)]
    public class AddTableDelayedDocumentAndChangeTableDocument : CompanyDatabaseMigrationBase
    {
        /// <summary>
        /// The two CREATE TABLE statements stand alone, while each rebuild is a fixed sequence:
        /// create backup, copy in, drop, create, copy back, drop backup; reordering any step loses
        /// rows or fails.
        /// </summary>
        public override void Up()
        {
            // DelayedDocumentItem
            Connection.Execute(
                @"CREATE TABLE DelayedDocumentItem (
                        Id varchar(36) primary key not null,
                        MasterId varchar(36),
                        ItemTemplateId varchar(36),
                        ItemTemplateType integer,
                        Code varchar(64),
                        UnitOfMeasurement varchar(10),
                        DiscountPercentage float,
                        Text varchar(90),
                        VatRate integer,
                        IsVatIncluded integer,
                        Quantity float,
                        UnitPrice float,
                        Price float,
                        Vat float,
                        IsStockItem integer);");

            // DelayedDocument
            Connection.Execute(
                @"CREATE TABLE DelayedDocument (
                        Id varchar(36) primary key not null,
                        DelayDate bigint,
                        Text varchar(240),
                        PaymentType varchar,
                        Price float,
                        PriceHigh float,
                        PriceHighVat float,
                        PriceLow float,
                        PriceLowVat float,
                        PriceThird float,
                        PriceThirdVat float,
                        TotalPrice float,
                        BusinessPartnerId varchar(36),
                        CompanyName varchar(255),
                        Name varchar(32),
                        Division varchar(32),
                        City varchar(45),
                        Street varchar(64),
                        Zip varchar(15),
                        Country varchar(2),
                        IdentificationNumber varchar(15),
                        TaxIdentificationNumber varchar(18),
                        Email varchar(98),
                        Phone varchar(40),
                        MobilePhone varchar(24),
                        Fax varchar(24),   
                        Note varchar(240) NULL,
                        InternalNote varchar(240) NULL,
                        PaymentMethodId integer NULL,
                        AcceptedAmount float NOT NULL DEFAULT 0,
                        AcceptedAmountInCzk float NOT NULL DEFAULT 0,
                        PaymentExchangeRate float NOT NULL DEFAULT 1,
                        Account varchar(255) NULL,
                        SellingPriceId varchar(36) NULL);");

            // Mirrors the target DocumentItem layout, with Id last; being TEMPORARY, it lives only
            // on this connection and is not stored in the main database file.
            Connection.Execute(
                @"
            CREATE TEMPORARY TABLE t1_backup(
            MasterId varchar(36),
            ItemTemplateId varchar(36),
            ItemTemplateType integer,
            Code varchar(64),
            UnitOfMeasurement varchar(10),
            DiscountPercentage float,
            Text varchar(90),
            VatRate integer,
            IsVatIncluded integer,
            Quantity float,
            UnitPrice float,
            Price float,
            Vat float,
            IsStockItem integer,
            Id varchar(36) primary key not null);");

            // INSERT without a column list fills t1_backup by position, so this SELECT must name
            // columns in exactly the CREATE order above; naming them makes DocumentItem's current
            // physical column order irrelevant. A missing source column makes this fail before
            // anything is dropped.
            Connection.Execute(@"INSERT INTO t1_backup SELECT
            MasterId,
            ItemTemplateId,
            ItemTemplateType,
            Code,
            UnitOfMeasurement,
            DiscountPercentage,
            Text,
            VatRate,
            IsVatIncluded,
            Quantity,
            UnitPrice,
            Price,
            Vat,
            IsStockItem,
            Id FROM DocumentItem;");

            // Must come after the copy; from here until the copy back, the item rows exist only in
            // t1_backup.
            Connection.DropTable("DocumentItem");

            // Same definition as t1_backup, column for column, so the copy back can use the same
            // list and each value lands in the same position.
            Connection.Execute(
                @"CREATE TABLE DocumentItem(
            MasterId varchar(36),
            ItemTemplateId varchar(36),
            ItemTemplateType integer,
            Code varchar(64),
            UnitOfMeasurement varchar(10),
            DiscountPercentage float,
            Text varchar(90),
            VatRate integer,
            IsVatIncluded integer,
            Quantity float,
            UnitPrice float,
            Price float,
            Vat float,
            IsStockItem integer,
            Id varchar(36) primary key not null);");

            // Positional again: the list must match the new DocumentItem definition, so editing
            // the CREATE or this list alone shifts values; swapping Price and Vat here would store
            // each row's VAT as its price.
            Connection.Execute(
                @"INSERT INTO DocumentItem SELECT
            MasterId,
            ItemTemplateId,
            ItemTemplateType,
            Code,
            UnitOfMeasurement,
            DiscountPercentage,
            Text,
            VatRate,
            IsVatIncluded,
            Quantity,
            UnitPrice,
            Price,
            Vat,
            IsStockItem,
            Id FROM t1_backup;");

            // CREATE TEMPORARY TABLE fails while the name is still in use on this connection, so
            // t1_backup is removed once its rows are back.
            Connection.DropTable("t1_backup");

            // Keeps the NOT NULL defaults on AcceptedAmount, AcceptedAmountInCzk (0) and
            // PaymentExchangeRate (1); the copy supplies these values, so the defaults only matter
            // for rows inserted later without them.
            Connection.Execute(
                @"
CREATE TEMPORARY TABLE t2_backup(
DocumentNumber varchar(10),
Date bigint,
Text varchar(240),
PaymentType varchar,
Price float,
PriceHigh float,
PriceHighVat float,
PriceLow float,
PriceLowVat float,
PriceThird float,
PriceThirdVat float,
TotalPrice float,
BusinessPartnerId varchar(36),
CompanyName varchar(255),
Name varchar(32),
Division varchar(32),
City varchar(45),
Street varchar(64),
Zip varchar(15),
Country varchar(2),
IdentificationNumber varchar(15),
TaxIdentificationNumber varchar(18),
Email varchar(98),
Phone varchar(40),
MobilePhone varchar(24),
Fax varchar(24),
EetCertificateAlias varchar(50),
EetBusinessPremisesId integer,
EetCashRegisterId varchar(20),
EetTaxPayerSignatureCode varchar(256),
EetTaxPayerSecurityCode varchar(44),
EetFiscalIdentificationCode varchar(39),
EetSaleMode integer,
EetSaleDate datetime,
EetSendingDate datetime,
EetReceivedDate datetime,
EetIsVerificationSendingMode integer,
EetErrorCode integer,
EetResponseDetailsData varchar,
EetStatus integer,
EetRequestXml varchar,
EetResponseXml varchar,
PhSyncStatus integer,
PhSyncNote varchar(255),
Id varchar(36) primary key not null,
Note varchar(240) NULL,
PaymentMethodId integer NULL,
AcceptedAmount float NOT NULL DEFAULT 0,
AcceptedAmountInCzk float NOT NULL DEFAULT 0,
PaymentExchangeRate float NOT NULL DEFAULT 1,
PhSyncDate datetime NULL);");

            // Every name here must exist on Document, including PhSyncDate and
            // PaymentExchangeRate; otherwise SQLite reports no such column and the drop below is
            // never reached.
            Connection.Execute(@"INSERT INTO t2_backup SELECT
DocumentNumber,
Date,
Text,
PaymentType,
Price,
PriceHigh,
PriceHighVat,
PriceLow,
PriceLowVat,
PriceThird,
PriceThirdVat,
TotalPrice,
BusinessPartnerId,
CompanyName,
Name,
Division,
City,
Street,
Zip,
Country,
IdentificationNumber,
TaxIdentificationNumber,
Email,
Phone,
MobilePhone,
Fax,
EetCertificateAlias,
EetBusinessPremisesId,
EetCashRegisterId,
EetTaxPayerSignatureCode,
EetTaxPayerSecurityCode,
EetFiscalIdentificationCode,
EetSaleMode,
EetSaleDate,
EetSendingDate,
EetReceivedDate,
EetIsVerificationSendingMode,
EetErrorCode,
EetResponseDetailsData,
EetStatus,
EetRequestXml,
EetResponseXml,
PhSyncStatus,
PhSyncNote,
Id,
Note,
PaymentMethodId,
AcceptedAmount,
AcceptedAmountInCzk,
PaymentExchangeRate,
PhSyncDate FROM Document;");

            // From here until the copy back, the document rows exist only in t2_backup.
            Connection.DropTable("Document");

            // Same definition as t2_backup; InternalNote is not part of it and is added by the
            // ALTER below.
            Connection.Execute(
                @"CREATE TABLE Document(
DocumentNumber varchar(10),
Date bigint,
Text varchar(240),
PaymentType varchar,
Price float,
PriceHigh float,
PriceHighVat float,
PriceLow float,
PriceLowVat float,
PriceThird float,
PriceThirdVat float,
TotalPrice float,
BusinessPartnerId varchar(36),
CompanyName varchar(255),
Name varchar(32),
Division varchar(32),
City varchar(45),
Street varchar(64),
Zip varchar(15),
Country varchar(2),
IdentificationNumber varchar(15),
TaxIdentificationNumber varchar(18),
Email varchar(98),
Phone varchar(40),
MobilePhone varchar(24),
Fax varchar(24),
EetCertificateAlias varchar(50),
EetBusinessPremisesId integer,
EetCashRegisterId varchar(20),
EetTaxPayerSignatureCode varchar(256),
EetTaxPayerSecurityCode varchar(44),
EetFiscalIdentificationCode varchar(39),
EetSaleMode integer,
EetSaleDate datetime,
EetSendingDate datetime,
EetReceivedDate datetime,
EetIsVerificationSendingMode integer,
EetErrorCode integer,
EetResponseDetailsData varchar,
EetStatus integer,
EetRequestXml varchar,
EetResponseXml varchar,
PhSyncStatus integer,
PhSyncNote varchar(255),
Id varchar(36) primary key not null,
Note varchar(240) NULL,
PaymentMethodId integer NULL,
AcceptedAmount float NOT NULL DEFAULT 0,
AcceptedAmountInCzk float NOT NULL DEFAULT 0,
PaymentExchangeRate float NOT NULL DEFAULT 1,
PhSyncDate datetime NULL);");

            // Copies the rows back by position, so this list, the backup's SELECT list and both
            // CREATE definitions must stay in the same order.
            Connection.Execute(
                @"INSERT INTO Document SELECT
DocumentNumber,
Date,
Text,
PaymentType,
Price,
PriceHigh,
PriceHighVat,
PriceLow,
PriceLowVat,
PriceThird,
PriceThirdVat,
TotalPrice,
BusinessPartnerId,
CompanyName,
Name,
Division,
City,
Street,
Zip,
Country,
IdentificationNumber,
TaxIdentificationNumber,
Email,
Phone,
MobilePhone,
Fax,
EetCertificateAlias,
EetBusinessPremisesId,
EetCashRegisterId,
EetTaxPayerSignatureCode,
EetTaxPayerSecurityCode,
EetFiscalIdentificationCode,
EetSaleMode,
EetSaleDate,
EetSendingDate,
EetReceivedDate,
EetIsVerificationSendingMode,
EetErrorCode,
EetResponseDetailsData,
EetStatus,
EetRequestXml,
EetResponseXml,
PhSyncStatus,
PhSyncNote,
Id,
Note,
PaymentMethodId,
AcceptedAmount,
AcceptedAmountInCzk,
PaymentExchangeRate,
PhSyncDate FROM t2_backup;
");

            // Frees the t2_backup name on this connection.
            Connection.DropTable("t2_backup");

            // Added after the rows are back, so every existing document gets NULL for
            // InternalNote; DelayedDocument instead declares the column in its CREATE.
            Connection.Execute(
                "ALTER TABLE Document ADD COLUMN InternalNote varchar(240) NULL;");

            // Includes IsDeleted with NOT NULL DEFAULT 0, PluString and the three normalized
            // search columns, so all of them must already exist on StockItem for the copy below.
            Connection.Execute(
                @"CREATE TEMPORARY TABLE t3_backup(
CompanyId varchar(36),
PhId integer,
Code varchar(64),
Name varchar(90),
UnitOfMeasurement varchar(10),
DiscountPercentage float,
Quantity float,
Type integer,
Ean varchar(20),
Plu integer,
VatRate integer,
IsVatIncluded integer,
UnitPrice float,
Price float,
Vat float,
WarehouseDivisionId varchar(36),
Id varchar(36) PRIMARY KEY  NOT NULL ,
IsDeleted integer NOT NULL DEFAULT 0,
PluString varchar(6) NULL, 
CodeNormalized varchar(64), 
NameNormalized varchar(90), 
EanNormalized varchar(20));");

            // Positional copy; CodeNormalized, NameNormalized and EanNormalized keep their stored
            // values, so the rows need no renormalization after the rebuild.
            Connection.Execute(@"INSERT INTO t3_backup SELECT
CompanyId,
PhId,
Code,
Name,
UnitOfMeasurement,
DiscountPercentage,
Quantity,
Type,
Ean,
Plu,
VatRate,
IsVatIncluded,
UnitPrice,
Price,
Vat,
WarehouseDivisionId,
Id,
IsDeleted,
PluString,
CodeNormalized,
NameNormalized, 
EanNormalized FROM StockItem;");

            // From here until the copy back, stock items exist only in t3_backup.
            Connection.DropTable("StockItem");

            // t3_backup already enforced the primary key on Id, so the copy back cannot meet a
            // duplicate Id.
            Connection.Execute(
                @"CREATE TABLE StockItem(
CompanyId varchar(36),
PhId integer,
Code varchar(64),
Name varchar(90),
UnitOfMeasurement varchar(10),
DiscountPercentage float,
Quantity float,
Type integer,
Ean varchar(20),
Plu integer,
VatRate integer,
IsVatIncluded integer,
UnitPrice float,
Price float,
Vat float,
WarehouseDivisionId varchar(36),
Id varchar(36) PRIMARY KEY  NOT NULL ,
IsDeleted integer NOT NULL DEFAULT 0,
PluString varchar(6) NULL, 
CodeNormalized varchar(64), 
NameNormalized varchar(90), 
EanNormalized varchar(20));");

            // Copies the rows back by position into the new StockItem, in the same order as the
            // CREATE above.
            Connection.Execute(
                @"INSERT INTO StockItem SELECT
CompanyId,
PhId,
Code,
Name,
UnitOfMeasurement,
DiscountPercentage,
Quantity,
Type,
Ean,
Plu,
VatRate,
IsVatIncluded,
UnitPrice,
Price,
Vat,
WarehouseDivisionId,
Id,
IsDeleted,
PluString,
CodeNormalized,
NameNormalized, 
EanNormalized FROM t3_backup;");

            // Removes the last temporary table, so no backup table stays on the connection.
            Connection.DropTable("t3_backup");
        }
    }
}
