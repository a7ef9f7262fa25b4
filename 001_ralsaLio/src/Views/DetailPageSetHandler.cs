/*
 * Delegate signature for handlers that receive a sender and DetailPageSetEventArgs.
 */
using ralsaLio.Utils;
namespace ralsaLio.Views
{
    public delegate void DetailPageSetHandler(object sender, DetailPageSetEventArgs eventArgs);
}
