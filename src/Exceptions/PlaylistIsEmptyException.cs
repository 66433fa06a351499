/*
 * Memberless exception type, recognisable to callers only by its type.
 */
using System;

namespace Lorvalor.Client.Modules.ClientInterface.Exceptions
{
    public class PlaylistIsEmptyException : Exception
    {
    }
}
