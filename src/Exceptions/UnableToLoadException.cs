/*
 * Internal exception that can wrap a causing exception; its message is always empty.
 */
using System;

namespace Lorvalor.Client.Modules.ClientInterface.Exceptions
{
    class UnableToLoadException : Exception
    {
        public UnableToLoadException()
        {
        }

        public UnableToLoadException(Exception exc)
            : base(String.Empty, exc)
        {
        }


    }
}
