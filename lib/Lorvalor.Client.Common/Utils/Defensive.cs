using System;
using System.Windows;

namespace Lorvalor.Client.Common.Utils
{
    /// <summary>
    /// Checks that code runs on the thread it was written for; the main thread is the one of the
    /// application's dispatcher.
    /// </summary>
    public static class Defensive
    {
        public static void VerifyMainThread()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
                throw new InvalidOperationException("This has to be called on the main thread.");
        }

        public static void VerifyNotMainThread()
        {
            if (Application.Current.Dispatcher.CheckAccess())
                throw new InvalidOperationException("This must not be called on the main thread.");
        }
    }
}
