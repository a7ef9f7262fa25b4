/*
 * Provides an installation identifier that is generated once and then kept in application
 * properties. GetInstallationId returns the stored value; when that is missing or empty, it builds
 * a new identifier and saves it before returning. SetInstallationId overwrites the stored value
 * with whatever it is given.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.InstallationId
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	public class InstallationIdService : IInstallationIdService
	{
		const string PropertyKey = "InstallationId";

		public async Task<string> GetInstallationId()
		{
			var installationId = ApplicationProperty.GetStringPropertyValue(PropertyKey);

			if (String.IsNullOrEmpty(installationId))
			{
				installationId = GetNewInstallationUniqueIdentifier();
				await ApplicationProperty.SavePropertyValueAsync(PropertyKey, installationId);
			}

			return installationId;
		}

		public Task SetInstallationId(string installationId) =>
			ApplicationProperty.SavePropertyValueAsync(PropertyKey, installationId);

		/// <summary>
		/// The format is a lowercase hyphenated GUID, a pipe, then K, the platform code and a
		/// build-type letter. A Dev build, for example, yields "&lt;guid&gt;|K" followed by the
		/// platform code and "D". An unrecognised version throws, so GetInstallationId saves
		/// nothing in that case.
		/// </summary>
		private string GetNewInstallationUniqueIdentifier()
		{
			var newIdentifier = Guid.NewGuid().ToString("D");

			newIdentifier = newIdentifier.ToLowerInvariant()
				+ "|"
				+ GetApplicationIdentificator()
				+ GetPlatformIdentificator()
				+ GetApplicationVersionTypeIdentificator();
			return newIdentifier;
		}

		private string GetInstallationUniqueIdentifierForUiTests()
		{
			return "b3346253-a979-4796-bd12-c632d08f47b0|KAD";
		}

		private string GetApplicationIdentificator() => "K";

		private string GetPlatformIdentificator() => ContainerProvider.Resolve<IPlatformInstallationIdentificator>().Identificator;

		private string GetApplicationVersionTypeIdentificator()
		{
			return ApplicationVersion.GetVersion() switch
			{
				ApplicationVersionEnum.Dev => "D",
				ApplicationVersionEnum.Beta => "B",
				ApplicationVersionEnum.Store => "P",
				_ => throw new ApplicationVersionEnumValueNotImplementedException(),
			};
		}
	}
}
