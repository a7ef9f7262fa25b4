// Stand-in for Plugin.SimpleAudioPlayer's ISimpleAudioPlayer: loads a sound and plays it.
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        /// <summary>
        /// Replaces the loaded sound; false when the stream holds nothing.
        /// </summary>
        bool Load(Stream audioStream);

        void Play();
    }
}
