/*
 * Memberless NotSupportedException subtype; handlers can tell it apart only by type.
 */
using System;

namespace Lorvalor.Client.Modules.ClientInterface.Exceptions
{
    public class CannotLookAheadException : NotSupportedException
    {
    }
}
