/*
 * Exception whose message is always the localized UnableAccessExternalStorage resource, however it
 * was created.
 */
using System;
using ralsaLio.Resources;

namespace ralsaLio.Exceptions
{
    public class InaccessibleExternalStorageException : Exception
    {
        public override string Message => Strings.UnableAccessExternalStorage;
    }
}
