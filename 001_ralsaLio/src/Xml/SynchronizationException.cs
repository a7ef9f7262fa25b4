using ralsaLio.Constants.Xml;
using System;

namespace ralsaLio.Xml
{
    /// <summary>
    /// Represents errors that occur during synchronization and communication with the server.
    /// </summary>
    public class SynchronizationException : Exception
    {
        /// <summary>
        /// Holds only this exception's own text. The Message getter adds the texts of inner
        /// synchronization exceptions when it is read.
        /// </summary>
        private string message;

        /// <summary>
        /// Gets or sets the type of synchronization exception.
        /// </summary>
        public SynchronizationExceptionType SynchronizationExceptionType { get; set; }


        /// <summary>
        /// Gets a message that describes this exception.
        /// If exception type has no own message, gets message from inner exception (if its type is <see cref="SynchronizationException"/>).
        /// </summary>
        public new string Message
        {
            get
            {
                string text = message;

                // The inner Message is built the same way, so a chain of nested synchronization
                // exceptions gives every text, outermost first.
                if (InnerException is SynchronizationException innerSynchronizationException)
                {
                    string innerExceptionText = innerSynchronizationException.Message;

                    // A blank line goes between the parts only when both have text, so types
                    // mapped to an empty message add nothing. Example: outer "A" and inner "B"
                    // give "A", two newlines, "B"; outer "" and inner "B" give "B".
                    if (!string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(innerExceptionText))
                    {
                        text += Environment.NewLine + Environment.NewLine;
                    }

                    text += innerExceptionText;
                }

                return text;
            }

            private set { message = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizationException" /> class.
        /// </summary>
        /// <param name="synchronizationExceptionType">Type of synchronization exception.</param>
        /// <param name="innnerException">The inner exception.</param>
        public SynchronizationException(SynchronizationExceptionType synchronizationExceptionType, Exception innnerException)
            : base(SynchronizationHelper.GetSynchronizationExceptionTypeMessage(synchronizationExceptionType), innnerException)
        {
            SynchronizationExceptionType = synchronizationExceptionType;
            // Kept separately because this Message hides, not overrides, the base property. Code
            // reading it through an Exception reference gets the base text without the inner
            // chain.
            Message = SynchronizationHelper.GetSynchronizationExceptionTypeMessage(synchronizationExceptionType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizationException" /> class.
        /// </summary>
        /// <param name="synchronizationExceptionType">Type of synchronization exception.</param>
        /// <param name="exceptionText">Text of specified exception.</param>
        public SynchronizationException(SynchronizationExceptionType synchronizationExceptionType, string exceptionText)
            : base(exceptionText)
        {
            SynchronizationExceptionType = synchronizationExceptionType;
            Message = exceptionText;
        }


        /// <summary>
        ///  Gets a value indicating whether current or inner exception has specific <see cref="SynchronizationExceptionType"/>.
        /// </summary>
        /// <param name="type">The synchronization exception type to search in exceptions.</param>
        /// <returns><code>True</code> if current or inner exception has specific <see cref="SynchronizationExceptionType"/>, otherwise <code>False</code>.</returns>
        public bool IsOrContainsType(SynchronizationExceptionType type)
        {
            if (SynchronizationExceptionType == type)
            {
                return true;
            }
            // The search follows only nested SynchronizationException instances. Any other inner
            // exception type ends it with false.
            return InnerException is SynchronizationException && ((SynchronizationException)InnerException).IsOrContainsType(type);
        }
    }
}
