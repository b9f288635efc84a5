using System;
using System.Windows.Threading;

namespace zenlera.Etikettierung.Core
{
    public static class Tools
    {
        /// <summary>
        /// Lets the work that is pending on the WPF dispatcher run before the caller goes on.
        /// </summary>
        public static void DoEventsInUiIsolation()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
