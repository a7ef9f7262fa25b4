// Stand-in for Plugin.SimpleAudioPlayer's CrossSimpleAudioPlayer: the shared player.
using Plugin.SimpleAudioPlayer.Abstractions;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        private static ISimpleAudioPlayer current;

        public static ISimpleAudioPlayer Current => current ?? (current = new SimpleAudioPlayerImplementation());
    }
}
