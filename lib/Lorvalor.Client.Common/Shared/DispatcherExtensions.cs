using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Lorvalor.Client.Common.Shared.Ui
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action at once when called on the dispatcher's thread, else invokes it there.
        /// </summary>
        public static void CheckedInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>
        /// Runs the action off the dispatcher's thread: on a pool thread when called on it, else
        /// at once.
        /// </summary>
        public static void Disvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
                Task.Run(action);
            else
                action();
        }
    }
}
