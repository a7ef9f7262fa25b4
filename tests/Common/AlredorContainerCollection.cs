using Xunit;

namespace ralsaLio.Tests.Common
{
    /// <summary>
    /// Tests that register in the static AlredorDependencyContainerProvider run one after another:
    /// its container is not safe for registrations from several threads at once.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AlredorContainerCollection
    {
        public const string Name = "AlredorDependencyContainer";
    }
}
