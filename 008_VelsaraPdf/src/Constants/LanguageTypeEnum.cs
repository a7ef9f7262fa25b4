namespace Velsara.Pdf.Constants
{
    /// <summary>
    /// Language a document is printed in; Slovak output adds the IC DPH rows.
    /// </summary>
    public enum LanguageTypeEnum
    {
        Czech = 0,

        Slovak = 1,
    }
}
