/*
 * Exposes custom API URL settings and saves them asynchronously; visible only inside its assembly.
 */
using System.Threading.Tasks;
using ralsaLio.Models;

namespace ralsaLio.Api.Services
{
	internal interface ICustomApiUrlSettingsProvider
	{
		CustomApiUrlSettings Settings { get; }

		Task SaveSettings();
	}
}
