/*
 * A one-method logging contract through which code reports an exception together with the object
 * that met it.
 */
using System;

namespace Lorvalor.Client.Common.Interfaces
{
    public interface INiceLogger
    {
        void Error(object sender, Exception ex);
    }
}
