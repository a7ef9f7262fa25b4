namespace Velsara.Common.Interfaces
{
    /// <summary>
    /// Turns text into the bytes of a named code page; the platform supplies the implementation.
    /// </summary>
    public interface IStringEncoder
    {
        byte[] EncodeString(string input, string encodingName);
    }
}
