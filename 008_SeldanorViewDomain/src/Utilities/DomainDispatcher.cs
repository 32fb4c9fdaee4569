using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// Hands work to the WPF dispatcher. Mono's WindowsBase lacks Dispatcher.Invoke and BeginInvoke,
    /// so there (and without a dispatcher) the work runs on the calling thread, or for BeginInvoke
    /// on the thread pool. The dispatcher's methods are called from methods of their own, which
    /// Mono never compiles.
    /// </summary>
    public sealed class DomainDispatcher
    {
        private static readonly bool isMono = Type.GetType("Mono.Runtime") != null;
        private readonly Dispatcher dispatcher;

        public DomainDispatcher(Dispatcher dispatcher)
        {
            this.dispatcher = isMono ? null : dispatcher;
        }

        public static implicit operator DomainDispatcher(Dispatcher dispatcher) => new DomainDispatcher(dispatcher);

        public bool CheckAccess() => dispatcher == null || dispatcher.CheckAccess();

        public void Invoke(Action action)
        {
            if (CheckAccess()) action(); else InvokeOnDispatcher(action);
        }

        public object Invoke(Delegate method, params object[] args)
        {
            return CheckAccess() ? method.DynamicInvoke(args) : InvokeOnDispatcher(method, args);
        }

        public void BeginInvoke(Delegate method, params object[] args)
        {
            if (dispatcher == null)
            {
                ThreadPool.QueueUserWorkItem(state => method.DynamicInvoke(args));
            }
            else
            {
                BeginInvokeOnDispatcher(method, args);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeOnDispatcher(Action action) => dispatcher.Invoke(action);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object InvokeOnDispatcher(Delegate method, object[] args) => dispatcher.Invoke(method, args);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginInvokeOnDispatcher(Delegate method, object[] args) => dispatcher.BeginInvoke(method, args);
    }
}
