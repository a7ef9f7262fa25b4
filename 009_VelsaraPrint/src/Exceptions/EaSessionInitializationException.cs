/*
 * Defines an exception that keeps a caught failure as its inner exception and uses the
 * ShortTimeoutAfterPrint resource string as its message.
 */
using System;

using Resource = Velsara.Print.Resources.Strings;

namespace Velsara.Print.Exceptions
{
   public class EaSessionInitializationException : Exception
   {
      public EaSessionInitializationException(Exception innerException)
         : base(Resource.ShortTimeoutAfterPrint, innerException)
      {

      }
   }
}
