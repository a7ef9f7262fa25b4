namespace Velsara.Common.Constants.Enums
{
    /// <summary>
    /// Form in which an ImageSupport holds its image.
    /// </summary>
    public enum ImageType
    {
        ImageBytes,
    }
}
