/*
 * Queues actions on a given WPF Dispatcher without waiting for them to run. RunTaskLater queues at
 * Background priority, so it waits behind rendering and input. RunTask queues at Render priority.
 */
using System;
using System.Windows.Threading;

namespace LORVAVEX.Common.Graph
{
    public class DispatcherUITasks : IUITasks
    {
        private readonly Dispatcher _dispatcher;
        public DispatcherUITasks(Dispatcher currentDispatcher)
        {
            _dispatcher = currentDispatcher;
        }

        public void RunTaskLater(Action action)
        {
            _dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }

        public void RunTask(Action action)
        {
            _dispatcher.BeginInvoke(action, DispatcherPriority.Render);
        }
    }
}
