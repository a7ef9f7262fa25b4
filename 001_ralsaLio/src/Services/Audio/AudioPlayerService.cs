/*
 * Plays a sound that is embedded as a resource in this service's assembly. PlayWith maps the
 * SoundType to a resource file name, builds the manifest resource name from the assembly name and
 * the sounds folder, and loads the stream into the cross-platform audio player. The assembly, its
 * name and the player are each looked up on first use and then cached in fields.
 */
using System.Reflection;
using ralsaLio.Utils.Attributes;
using Plugin.SimpleAudioPlayer;

namespace ralsaLio.Services.Audio
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class AudioPlayerService
    {
        private const string BeepSoundResourceName = "beep.wav";
        private const string SoundsFolder = "Resources.Sounds";
        private Assembly assembly;
        private Assembly Assembly => assembly ?? (assembly = GetType().Assembly);

        private string sharedAssemblyName;
        private string SharedAssemblyName => sharedAssemblyName ?? (sharedAssemblyName = Assembly.GetName().Name);

        private ISimpleAudioPlayer audioPlayer;

        private ISimpleAudioPlayer AudioPlayer => audioPlayer ?? (audioPlayer = CrossSimpleAudioPlayer.Current);
        
        public void PlayWith(SoundType sound)
        {
            string soundResourceName;
            switch (sound)
            {
                case SoundType.Beep: soundResourceName = BeepSoundResourceName; break;
                // Any SoundType other than Beep throws, so a new sound needs its own case here.
                default:
                    throw new Exceptions.EnumValueNotImplementedException<SoundType>(sound);
            }

            // For an assembly named App the key is "App.Resources.Sounds.beep.wav"; if no such
            // resource exists, the method returns without a sound.
            var beepSoundResourceStream = Assembly.GetManifestResourceStream($"{SharedAssemblyName}.{SoundsFolder}.{soundResourceName}");
            if (beepSoundResourceStream == null)
            {
                return;
            }
            
            AudioPlayer.Load(beepSoundResourceStream);
            AudioPlayer.Play();
        }
    }
}
