/*
 * Rebuilds the SQLite Settings table through a temporary copy so that it keeps only the columns
 * listed here; any other Settings column is discarded with the old table. The steps must run in
 * order: create t1_backup, copy the rows in, drop Settings, recreate it with the same definition,
 * copy the rows back, drop t1_backup. Between the drop and the copy back, the settings rows exist
 * only in the temporary table.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017031000)]
	public class TableSettingsDropColumnShowItemsByWarehouseCategory : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
		    // Declares the same columns and defaults as the new Settings below, so values copy
		    // back unchanged; TEMPORARY keeps it out of the main database file.
		    Connection.Execute(@"
CREATE TEMPORARY TABLE t1_backup(
CompanyId varchar(36),
DefaultVatRate integer,
SelectedPrinterName varchar(64),
SelectedPrinterMacAddress varchar(20),
SelectedPrinterType integer,
SelectedPrinterPort integer,
IsAutomaticPrintAllowed integer,
IsPrintedWithoutDiacritic integer,
NumberOfCharsPrintedOnRow integer,
NumberOfAppendedLines integer,
IsPaperCut integer,
ServerUserName varchar(50),
ServerPassword varchar(50),
ServerAddress varchar(50),
ServerPort integer,
SyncType integer,
DeviceId varchar(36),
IsDocumentSendImmediately integer,
IsEetUsed integer,
EetUsedFrom datetime,
EetCertificateAlias varchar(50),
EetBusinessPremisesId integer,
EetCashRegisterId varchar(20),
EetSaleMode integer,
EetIsVerificationSendingMode integer,
EetTimeout integer,
LastSuccessfullLicenseCheck datetime,
Id varchar(36) primary key not null,
PackageSynchronizationType integer,
IsCashDrawerOpened integer NOT NULL DEFAULT 0,
IsCheckPinAtStartup integer NOT NULL DEFAULT 0,
Pin TEXT,
IsApplicationLocked integer NOT NULL DEFAULT 0,
SelectedPrinterIp varchar(15) NULL,
SelectedPrinterTcpPort integer NOT NULL DEFAULT 9100);");

            // INSERT without a column list fills by position, so this SELECT must follow the
            // CREATE order above; every listed column must exist on Settings, or the statement
            // fails before anything is dropped.
            Connection.Execute(@"
INSERT INTO t1_backup SELECT
CompanyId,
DefaultVatRate,
SelectedPrinterName ,
SelectedPrinterMacAddress ,
SelectedPrinterType ,
SelectedPrinterPort,
IsAutomaticPrintAllowed,
IsPrintedWithoutDiacritic,
NumberOfCharsPrintedOnRow,
NumberOfAppendedLines,
IsPaperCut,
ServerUserName,
ServerPassword,
ServerAddress,
ServerPort,
SyncType,
DeviceId,
IsDocumentSendImmediately,
IsEetUsed,
EetUsedFrom,
EetCertificateAlias,
EetBusinessPremisesId,
EetCashRegisterId,
EetSaleMode,
EetIsVerificationSendingMode,
EetTimeout,
LastSuccessfullLicenseCheck,
Id, PackageSynchronizationType , IsCashDrawerOpened , IsCheckPinAtStartup , Pin , IsApplicationLocked , SelectedPrinterIp, SelectedPrinterTcpPort FROM Settings;");

            // From here until the copy back, no Settings table exists.
            Connection.DropTable("Settings");

            // SelectedPrinterTcpPort keeps NOT NULL DEFAULT 9100 and the Is flags keep NOT NULL
            // DEFAULT 0, so rows inserted later without those values get the defaults.
            Connection.Execute(@"
CREATE TABLE Settings(CompanyId varchar(36),
DefaultVatRate integer,
SelectedPrinterName varchar(64),
SelectedPrinterMacAddress varchar(20),
SelectedPrinterType integer,
SelectedPrinterPort integer,
IsAutomaticPrintAllowed integer,
IsPrintedWithoutDiacritic integer,
NumberOfCharsPrintedOnRow integer,
NumberOfAppendedLines integer,
IsPaperCut integer,
ServerUserName varchar(50),
ServerPassword varchar(50),
ServerAddress varchar(50),
ServerPort integer,
SyncType integer,
DeviceId varchar(36),
IsDocumentSendImmediately integer,
IsEetUsed integer,
EetUsedFrom datetime,
EetCertificateAlias varchar(50),
EetBusinessPremisesId integer,
EetCashRegisterId varchar(20),
EetSaleMode integer,
EetIsVerificationSendingMode integer,
EetTimeout integer,
LastSuccessfullLicenseCheck datetime,
Id varchar(36) primary key not null,
PackageSynchronizationType integer,
IsCashDrawerOpened integer NOT NULL DEFAULT 0,
IsCheckPinAtStartup integer NOT NULL DEFAULT 0,
Pin TEXT,
IsApplicationLocked integer NOT NULL DEFAULT 0,
SelectedPrinterIp varchar(15) NULL,
SelectedPrinterTcpPort integer NOT NULL DEFAULT 9100);");

		    // Same positional rule: this list must match the new definition; swapping
		    // ServerUserName and ServerPassword here would store each password as the user name.
		    Connection.Execute(@"
INSERT INTO Settings SELECT
CompanyId,
DefaultVatRate,
SelectedPrinterName ,
SelectedPrinterMacAddress ,
SelectedPrinterType ,
SelectedPrinterPort,
IsAutomaticPrintAllowed,
IsPrintedWithoutDiacritic,
NumberOfCharsPrintedOnRow,
NumberOfAppendedLines,
IsPaperCut,
ServerUserName,
ServerPassword,
ServerAddress,
ServerPort,
SyncType,
DeviceId,
IsDocumentSendImmediately,
IsEetUsed,
EetUsedFrom,
EetCertificateAlias,
EetBusinessPremisesId,
EetCashRegisterId,
EetSaleMode,
EetIsVerificationSendingMode,
EetTimeout,
LastSuccessfullLicenseCheck,
Id, PackageSynchronizationType , IsCashDrawerOpened , IsCheckPinAtStartup , Pin , IsApplicationLocked , SelectedPrinterIp, SelectedPrinterTcpPort FROM t1_backup;");

			// Frees the t1_backup name, since CREATE TEMPORARY TABLE t1_backup would fail on this
			// connection while it exists.
			Connection.DropTable("t1_backup");
		}		
	}
}
