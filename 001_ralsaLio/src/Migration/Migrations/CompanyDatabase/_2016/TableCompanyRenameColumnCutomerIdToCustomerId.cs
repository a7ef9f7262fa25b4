using ralsaLio.Constants;
using ralsaLio.Migration.Metadata;
using SQLite;
using System;
using System.Collections.Generic;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2016
{
	/// <summary>
	/// Renames `CompanyDatabase` `Company` table's column `CutomerId` to `CustomerId`.
	/// </summary>
	[DatabaseMigration(2016120601)]
	public class TableCompanyRenameColumnCutomerIdToCustomerId : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			// Rows are read before the rename so the old column name still matches; after the
			// rename the data is only reachable as Company_old.
			List<tmpcompanyOld> companies = Connection.Query<tmpcompanyOld>("SELECT * FROM Company");

			// Rename the original table
			Connection.RenameTable("Company", "Company_old");

			// Create table with renamed columns
			Connection.CreateTable<tmpcompanyNew>();

			// Every row is copied in memory, so an empty Company table gives an empty list and
			// InsertAll adds nothing.
			var newCompanies = new List<tmpcompanyNew>();
			foreach (tmpcompanyOld companyOld in companies)
			{
				newCompanies.Add(Copy(companyOld));
			}

			// The new table is named Company through its Table attribute, so these rows land in
			// the freshly created table, not in Company_old.
			Connection.InsertAll(newCompanies);

			// Remove the original table
			Connection.DropTable("Company_old");
		}

		/// <summary>
		/// Maps one old row to the new shape; only CutomerId changes name, and any column missing
		/// from this list is lost when Company_old is dropped.
		/// </summary>
		private static tmpcompanyNew Copy(tmpcompanyOld companyOld)
		{
			var companyNew = new tmpcompanyNew
			{
				// changed properties
				CustomerId = companyOld.CutomerId, 

				// unchanged properties
				Id = companyOld.Id,
				IdentificationNumber = companyOld.IdentificationNumber,
				TaxIdentificationNumber = companyOld.TaxIdentificationNumber,
				IsTestCompany = companyOld.IsTestCompany,
				CompanyName = companyOld.CompanyName,
				Surname = companyOld.Surname,
				Name = companyOld.Name,
				Street = companyOld.Street,
				Number = companyOld.Number,
				Zip = companyOld.Zip,
				City = companyOld.City,
				Phone = companyOld.Phone,
				MobilePhone = companyOld.MobilePhone,
				Fax = companyOld.Fax,
				Email = companyOld.Email,
				Web = companyOld.Web,
				Register = companyOld.Register,
				VatPayerMonths = companyOld.VatPayerMonths,
				AccountancyType = companyOld.AccountancyType,
				BusinessLegalFormType = companyOld.BusinessLegalFormType, 
				CashBoxPhId = companyOld.CashBoxPhId,
				CashBoxName = companyOld.CashBoxName,
				CashBoxDescription = companyOld.CashBoxDescription,
				BusinessPremises = companyOld.BusinessPremises,
				CashBoxStreet = companyOld.CashBoxStreet,
				CashBoxCity = companyOld.CashBoxCity,
				CashBoxZip = companyOld.CashBoxZip,
				CashBoxPhone = companyOld.CashBoxPhone,
				CashBoxMobilePhone = companyOld.CashBoxMobilePhone,
				CashBoxFax = companyOld.CashBoxFax,
				CashBoxEmail = companyOld.CashBoxEmail,
				Centre = companyOld.Centre,
				DefaultWarehouse = companyOld.DefaultWarehouse,
				DefaultSellingPrice = companyOld.DefaultSellingPrice,
				DefaultPaymentType = companyOld.DefaultPaymentType,
				Text = companyOld.Text,
				Footer = companyOld.Footer,
				IsVatIncluded = companyOld.IsVatIncluded,
			};

			// The copy keeps the same Id, so primary keys and any references to them survive the
			// table swap.
			return companyNew;
		}

		// 4.1.18: Temporary class to copy the data from `CutomerId` column to `CustomerId` column. 
		[Table("Company")]
		class tmpcompanyOld : tmpcompany
		{
			/// <summary>
			/// The length limit matches the new column so values copied across fit without
			/// truncation.
			/// </summary>
			[MaxLength(8)] // max length from official XSD
			public string CutomerId { get; set; }
		}

		// 4.1.18: Temporary class to copy the data from `CutomerId` column to `CustomerId` column. 
		[Table("Company")]
		class tmpcompanyNew : tmpcompany
		{
			/// <summary>
			/// Must stay equal to the old column's limit; a shorter one could cut copied values.
			/// </summary>
			[MaxLength(8)] // max length from official XSD
			public string CustomerId { get; set; }
		}

		// 4.1.18: Temporary class to copy the data from `CutomerId` column to `CustomerId` column. 
		class tmpcompany
		{
			/// <summary>
			/// Primary GUID key on local side.
			/// </summary>
			[PrimaryKey]
			public Guid Id { get; set; }

			/// <summary>
			/// Identification number of company.
			/// </summary>
			[MaxLength(15)]
			public string IdentificationNumber { get; set; }

			/// <summary>
			/// Tax identification number.
			/// </summary>
			[MaxLength(18)]
			public string TaxIdentificationNumber { get; set; }

			/// <summary>
			/// Test company flag, operations in test company are not being sent to EET portal.
			/// </summary>
			public bool IsTestCompany { get; set; }

			/// <summary>
			/// If company has filled company name, 
			/// this property will be used and not the pair of <see cref="Name"/>, <see cref="Surname"/>.
			/// </summary>
			[MaxLength(255)]
			public string CompanyName { get; set; }

			/// <summary>
			/// First and last (in this sense) name pair with <see cref="Name"/>.
			/// Use only if <see cref="CompanyName"/> is not filled.
			/// </summary>
			[MaxLength(255)]
			public string Surname { get; set; }

			/// <summary>
			/// First and last (in this sense) name pair with <see cref="Surname"/>.
			/// Use only if <see cref="CompanyName"/> is not filled.
			/// </summary>
			[MaxLength(255)]
			public string Name { get; set; }

			/// <summary>
			/// Contact information.
			/// Street name.
			/// </summary>
			[MaxLength(64)]
			public string Street { get; set; }

			/// <summary>
			/// Contact information.
			/// Descriptive number.
			/// </summary>
			[MaxLength(10)]
			public string Number { get; set; }

			/// <summary>
			/// Contact information.
			/// Postcode.
			/// </summary>
			[MaxLength(15)]
			public string Zip { get; set; }

			/// <summary>
			/// Contact information.
			/// City name.
			/// </summary>
			[MaxLength(45)]
			public string City { get; set; }

			/// <summary>
			/// Contact information.
			/// Phone number.
			/// </summary>
			[MaxLength(40)]
			public string Phone { get; set; }

			/// <summary>
			/// Contact information.
			/// Mobile phone number.
			/// </summary>
			[MaxLength(25)]
			public string MobilePhone { get; set; }

			/// <summary>
			/// Contact information.
			/// Fax number.
			/// </summary>
			[MaxLength(24)]
			public string Fax { get; set; }

			/// <summary>
			/// Contact information.
			/// E-mail address.
			/// </summary>
			[MaxLength(98)]
			public string Email { get; set; }

			/// <summary>
			/// Contact information.
			/// Web page URI.
			/// </summary>
			[MaxLength(32)]
			public string Web { get; set; }

			/// <summary>
			/// Company's registration.
			/// </summary>
			[MaxLength(160)]
			public string Register { get; set; }

			/// <summary>
			/// Months during which company has to charge VAT.
			/// </summary>
			public VatPayerMonths VatPayerMonths { get; set; }
			/// <summary>
			/// Copied as is; the enum value is carried over without conversion.
			/// </summary>
			public AccountancyType AccountancyType { get; set; }

			/// <summary>
			/// Legal form type of business. Fyzicka / Pravnicka osoba.
			/// </summary>
			public BusinessLegalFormType BusinessLegalFormType { get; set; }

			#region Cash box properties

			/// <summary>
			/// Individualization of cash box in company.
			/// </summary>
			public int? CashBoxPhId { get; set; }

			/// <summary>
			/// Cash box's name.
			/// </summary>
			[MaxLength(6)] // mphData length
			public string CashBoxName { get; set; }

			/// <summary>
			/// Cash box's description.
			/// </summary>
			[MaxLength(32)] // mphData length
			public string CashBoxDescription { get; set; }

			/// <summary>
			/// Name of business locations.
			/// </summary>
			[MaxLength(255)]
			public string BusinessPremises { get; set; }

			/// <summary>
			/// Street name.
			/// </summary>
			[MaxLength(64)]
			public string CashBoxStreet { get; set; }

			/// <summary>
			/// City name.
			/// </summary>
			[MaxLength(45)]
			public string CashBoxCity { get; set; }

			/// <summary>
			/// Postcode.
			/// </summary>
			[MaxLength(15)]
			public string CashBoxZip { get; set; }

			/// <summary>
			/// Phone number.
			/// </summary>
			[MaxLength(40)]
			public string CashBoxPhone { get; set; }

			/// <summary>
			/// Mobile phone number.
			/// </summary>
			[MaxLength(24)]
			public string CashBoxMobilePhone { get; set; }

			/// <summary>
			/// Fax number.
			/// </summary>
			[MaxLength(24)]
			public string CashBoxFax { get; set; }

			/// <summary>
			/// Email address.
			/// </summary>
			[MaxLength(98)]
			public string CashBoxEmail { get; set; }

			#endregion

			#region Configuration properties

			/// <summary>
			/// Default center ID
			/// </summary>
			public int? Centre { get; set; }

			/// <summary>
			/// Default warehouse ID
			/// </summary>
			public int? DefaultWarehouse { get; set; }

			/// <summary>
			/// Default selling price ID
			/// </summary>
			public int? DefaultSellingPrice { get; set; }

			/// <summary>
			/// Default payment type ID
			/// </summary>
			public int? DefaultPaymentType { get; set; }
			#endregion

			#region Printing settings

			/// <summary>
			/// Text on printout.
			/// </summary>
			[MaxLength(240)]
			public string Text { get; set; }

			/// <summary>
			/// Footer on printout.
			/// </summary>
			[MaxLength(240)]
			public string Footer { get; set; }
			#endregion

			#region Extra properties

			/// <summary>
			/// Prices are with/without VAT included by default.
			/// </summary>
			public bool IsVatIncluded { get; set; }
			#endregion
		}

	}
}
