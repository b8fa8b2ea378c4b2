using System;
using System.Windows.Threading;

namespace LORVIVIO.Editor
{
    /// <summary>
    /// Posts work to the UI thread's Dispatcher, which the host records once on its UI thread.
    /// Before Initialize, or in a program with no UI, the work runs at once on the caller's thread.
    /// </summary>
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Records the calling thread's Dispatcher as the UI one.
        /// </summary>
        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void BeginInvokeOnUI(Action action, DispatcherPriority priority)
        {
            if (UIDispatcher == null)
            {
                action();
                return;
            }

            UIDispatcher.BeginInvoke(action, priority);
        }

        /// <summary>
        /// Runs at once when already on the UI thread, else posts to it.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess())
            {
                action();
                return;
            }

            UIDispatcher.BeginInvoke(action);
        }
    }
}
