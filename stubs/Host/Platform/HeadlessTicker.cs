// Stands in for the Android ticker that drives Xamarin.Forms animations: with no screen to draw,
// animations jump to their end (SystemEnabled false) and ticks, when asked for, run on the main loop.
using System;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public class HeadlessTicker : Ticker
    {
        private readonly MainLoop loop;
        private Timer timer;

        public HeadlessTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            this.timer = new Timer(_ => this.loop.Post(() => this.SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            this.timer?.Dispose();
            this.timer = null;
        }
    }
}
