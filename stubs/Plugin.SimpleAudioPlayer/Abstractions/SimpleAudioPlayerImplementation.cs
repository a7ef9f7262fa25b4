// Part of the Plugin.SimpleAudioPlayer stand-in: the player of this machine, which has no sound
// device. It keeps the loaded sound; playing it makes no sound.
using System.IO;

namespace Plugin.SimpleAudioPlayer.Abstractions
{
    internal class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private byte[] sound;

        public bool Load(Stream audioStream)
        {
            using (var buffer = new MemoryStream())
            {
                audioStream.CopyTo(buffer);
                sound = buffer.ToArray();
            }

            return sound.Length > 0;
        }

        public void Play()
        {
        }
    }
}
