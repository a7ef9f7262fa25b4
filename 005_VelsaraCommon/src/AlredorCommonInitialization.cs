/*
 * Registers the shared e-mail validation service as a single instance in the application-wide
 * dependency container.
 */
using Velsara.Common.Services;
using Velsara.Common.Services.Interfaces;
using Velsara.Common.TestCompanies;
using Velsara.Common.Util;

namespace Velsara.Common
{
    public class AlredorCommonInitialization
    {
        public static void RegisterTypesToDependencyInjectionContainer()
        {
            AlredorDependencyContainerProvider.Container.RegisterSingleton<IEmailValidationService>(
                new EmailValidationService());
        }
    }
}
