/*
 * Registers DroidStringEncoder as the IStringEncoder implementation in the shared dependency
 * container, so it must run before that interface is resolved.
 */
using Velsara.Common.Droid.Utils;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;

namespace Velsara.Common.Droid
{
    public static class AlredorCommonDroidInitialization
    {
        public static void RegisterTypesToDependencyInjectionContainer()
        {
            AlredorDependencyContainerProvider.Container.RegisterType<IStringEncoder, DroidStringEncoder>();
        }
    }
}
