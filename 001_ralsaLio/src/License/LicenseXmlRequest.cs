/*
 * Builds the licence-check request as an XML document in its constructor. The root holds a request
 * element with customer, client, device, database and cash box sections, followed by an empty
 * Signature element. Each section comes from a helper that reads Company, Settings or app-wide
 * singletons and services. A helper that returns null drops its section, since LINQ to XML skips
 * null content.
 */
using System;
using System.Xml.Linq;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Database.Providers;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.DeviceId;
using Xamarin.Forms;
using ralsaLio.Utils;
using ralsaLio.Database;

namespace ralsaLio.License
{
	public class LicenseXmlRequest : XDocument
	{
		private Company Company { get; }
		private Models.Settings Settings { get; }

		public LicenseXmlRequest(Company company, Models.Settings settings)
		{
			// Company and Settings must be set before Add, because the section helpers read them
			// while the tree is built.
			Company = company;
			Settings = settings;

			Declaration = new XDeclaration("1.0", "utf-8", "true");
			Add(new XElement("AlredorLicenceInfo",
				new XAttribute("version", "3.0"),
				new XElement("GetLicenceInfoRequest", 
					GetCustomerInfoElement(),
					GetClientIdentityElement(),
					GetDeviceInfoElement(),
					GetDatabaseInfoElement(),
					GetCashboxInfoElement()),
				GetSignature()
			));
		}

		/// <summary>
		/// With no company the CustomerId element is still written, empty.
		/// </summary>
		private XElement GetCustomerInfoElement() => new XElement("CustomerInfo",
			new XElement("CustomerId", Company?.CustomerId),
			GetIdentificationNumberElement(Company),
			GetTaxIdentificationNumberElement(Company));

		/// <summary>
		/// Identification and tax numbers appear only when non-empty; otherwise the element is left
		/// out rather than written empty.
		/// </summary>
		private XElement GetIdentificationNumberElement(Company company) => !string.IsNullOrEmpty(company?.IdentificationNumber) 
			? new XElement("ICO", company.IdentificationNumber) 
			: null;

		private XElement GetTaxIdentificationNumberElement(Company company) => !string.IsNullOrEmpty(company?.TaxIdentificationNumber)
			? new XElement("TaxIdentificationNumber", company.TaxIdentificationNumber)
			: null;

		private XElement GetClientIdentityElement()
		{
			var appInfo = AppInfo.Instance;
			return new XElement("ClientIdentity",
				new XElement("Client", appInfo.Name),
				new XElement("ClientVersion", appInfo.Version),
				new XElement("ClientBuild", appInfo.Build),
				new XElement("ClientCrashIdentifier", appInfo.AppCenterInstallId));
		}

		private XElement GetDeviceInfoElement()
        {
			var deviceInfo = DeviceInfo.Instance;

			return new XElement("DeviceInfo",
				new XElement("DeviceOsRelease", deviceInfo.OsRelease),
				new XElement("DeviceManufacturer", deviceInfo.Manufacturer),
				new XElement("DeviceModel", deviceInfo.Model),
				new XElement("DeviceUniqueIdentifier", deviceInfo.DeviceIdentifier),
				new XElement("InternalStorageSize", deviceInfo.InternalStorageSize),
				new XElement("InternalStorageAvailableSize", deviceInfo.InternalStorageAvailableSize),
				new XElement("ExternalStorageState", deviceInfo.ExternalStorageState),
				new XElement("ExternalStorageSize", deviceInfo.ExternalStorageSize),
				new XElement("ExternalStorageAvailableSize", deviceInfo.ExternalStorageAvailableSize));
		}

		private XElement GetDatabaseInfoElement()
		{
            // Any failure resolving the database path, size or version is logged and the section
            // is omitted, so the request is still built.
            try
            {
				var path = ContainerProvider.Resolve<IActiveDatabasePathProvider<ICompanyDatabase>>().Path;
				var fileSize = DependencyService.Get<IFileService>().GetFileSize(path);
				var version = ContainerProvider.Resolve<IDatabaseTargetVersionProvider<ICompanyDatabase>>().TargetDbVersion;

				return new XElement("DatabaseInfo",
					new XElement("DatabaseLocation", path),
					new XElement("DatabaseSize", fileSize),
					new XElement("DatabaseVersion", version));
			}
			catch(Exception e)
            {
				ExceptionService.LogException(e);
				return null;
            }
		}

		private XElement GetCashboxInfoElement()
		{
			// Without both a company and settings the cash box section is left out.
			if (Company == null || Settings == null)
				return null;

			// SyncType is sent as its integer value and IsTestCompany as 1 or 0.
			return new XElement("CashboxInfo",
				new XElement("CashboxId", ContainerProvider.Resolve<IPhDeviceIdService>().GetPhDeviceId()),
				new XElement("SynchronizationType", (int)Settings.SyncType),
				new XElement("IsTestCompany", Company.IsTestCompany ? 1 : 0));
		}

		/// <summary>
		/// The signature is sent as an empty element with no content.
		/// </summary>
		private XElement GetSignature() => new XElement("Signature");
	}
}
