using System;
using System.Text;

namespace Velsara.Common.Extensions
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Adds the text on a new line of the message, or as its start when the message is empty.
        /// </summary>
        public static void ExtendText(this StringBuilder message, string text)
        {
            if (message.Length > 0)
            {
                message.Append(Environment.NewLine);
            }

            message.Append(text);
        }
    }
}
