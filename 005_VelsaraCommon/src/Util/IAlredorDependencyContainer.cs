namespace Velsara.Common.Util
{
    /// <summary>
    /// The container the Velsara libraries register their services in and resolve them from.
    /// </summary>
    public interface IAlredorDependencyContainer
    {
        void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom;

        void RegisterSingleton<T>(T implementation)
            where T : class;

        T Resolve<T>()
            where T : class;
    }
}
