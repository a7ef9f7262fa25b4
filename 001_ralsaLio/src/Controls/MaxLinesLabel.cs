/*
 * A label that holds a line count and raises an event when that count changes.
 */
using System;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class MaxLinesLabel : Label
    {
        private int lines;
        public int Lines
        {
            get { return lines; }
            set
            {
                // Setting the current value again raises no event.
                if (lines != value)
                {
                    lines = value;
                    LinesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler LinesChanged;
    }
}
