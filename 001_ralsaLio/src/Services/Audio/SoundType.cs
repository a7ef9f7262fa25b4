/*
 * Enumerates sound types for the audio services; Beep is the only member.
 */
namespace ralsaLio.Services.Audio
{
    public enum SoundType
    {
        Beep
    }
}
