/*
 * Event data carrying the Xamarin.Forms page that was set as the detail page.
 */
using System;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public class DetailPageSetEventArgs : EventArgs
    {
        public Page DetailPage { get; set; }

        public DetailPageSetEventArgs(Page detailPage)
        {
            DetailPage = detailPage;
        }
    }
}
