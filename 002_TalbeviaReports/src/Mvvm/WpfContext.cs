/*
 * IContext implementation that marshals actions onto one WPF Dispatcher, synchronously with Invoke
 * or queued with BeginInvoke.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Talbevia.Reports.Mvvm
{
    public sealed class WpfContext : IContext
    {
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// True only when the caller runs on the dispatcher's own thread.
        /// </summary>
        public bool IsSynchronized => _dispatcher.Thread == Thread.CurrentThread;

        /// <summary>
        /// CurrentDispatcher binds to the constructing thread, creating a dispatcher if that thread
        /// has none.
        /// </summary>
        public WpfContext() : this(Dispatcher.CurrentDispatcher)
        {
        }

        public WpfContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }
    }
}
