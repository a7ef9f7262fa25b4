namespace ralsaLio.AppProperties
{
    /// <summary>
    /// Names of the properties that hold the document being created.
    /// </summary>
    public interface IDocumentAppPropertyNamesProvider : IAppPropertyNamesProvider
    {
    }
}
