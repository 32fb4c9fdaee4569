using System;
using System.Threading;
using System.Windows.Threading;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// Hands work to the WPF dispatcher. Mono's WindowsBase lacks Dispatcher.Invoke(Action) and its
    /// Invoke and BeginInvoke throw NotImplementedException, so there (and without a dispatcher) the
    /// work runs on the calling thread, or for BeginInvoke on the thread pool.
    /// </summary>
    public sealed class DomainDispatcher
    {
        private readonly Dispatcher dispatcher;

        public DomainDispatcher(Dispatcher dispatcher)
        {
            this.dispatcher = Type.GetType("Mono.Runtime") != null ? null : dispatcher;
        }

        public static implicit operator DomainDispatcher(Dispatcher dispatcher) => new DomainDispatcher(dispatcher);

        public bool CheckAccess() => dispatcher == null || dispatcher.CheckAccess();

        public void Invoke(Action action)
        {
            if (CheckAccess()) action(); else dispatcher.Invoke(action, new object[0]);
        }

        public object Invoke(Delegate method, params object[] args) =>
            CheckAccess() ? method.DynamicInvoke(args) : dispatcher.Invoke(method, args);

        public void BeginInvoke(Delegate method, params object[] args)
        {
            if (dispatcher == null) ThreadPool.QueueUserWorkItem(state => method.DynamicInvoke(args));
            else dispatcher.BeginInvoke(method, args);
        }
    }
}
