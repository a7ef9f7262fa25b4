namespace ralsaLio.AppProperties
{
    /// <summary>
    /// Names of the properties stored per company unit, resolved by the unit's sync type.
    /// </summary>
    public interface ICompanyAppPropertyNamesProvider : IAppPropertyNamesProvider
    {
    }
}
