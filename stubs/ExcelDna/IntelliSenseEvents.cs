// Stand-in for Excel-DNA IntelliSense's IntelliSenseEvents, written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ExcelDna.IntelliSense
{
    /// <summary>
    /// The one instance of the IntelliSense events. Here the host drives it in place of Excel's
    /// formula bar: it sets what is being edited, asks for an argument's additional description
    /// lines, and sees the add-in's Invalidate calls.
    /// </summary>
    public sealed class IntelliSenseEvents : IIntelliSenseEvents
    {
        public static IntelliSenseEvents Instance { get; } = new IntelliSenseEvents();

        private readonly CurrentValue<string> _functionName = new CurrentValue<string>();
        private readonly CurrentValue<string> _editedFormula = new CurrentValue<string>();
        private readonly CurrentValue<(string Name, int Index)?> _editedArgument = new CurrentValue<(string Name, int Index)?>();
        private int _invalidateCount;

        private IntelliSenseEvents()
        {
        }

        public IObservable<string> FunctionName => _functionName;

        public IObservable<string> EditedFormula => _editedFormula;

        public IObservable<(string Name, int Index)?> EditedArgument => _editedArgument;

        public event EventHandler<CollectingArgumentDescriptionEventArgs> OnCollectingAdditionalArgumentDescription;

        public void Invalidate()
        {
            Interlocked.Increment(ref _invalidateCount);
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        // The stand-in's own additions: what the host drives and checks.

        /// <summary>Raised on each <see cref="Invalidate"/> call.</summary>
        public event EventHandler Invalidated;

        /// <summary>How many times <see cref="Invalidate"/> was called.</summary>
        public int InvalidateCount => Volatile.Read(ref _invalidateCount);

        /// <summary>
        /// Sets what is being edited; each stream emits only when its value changes. Nulls mean
        /// nothing is being edited.
        /// </summary>
        public void SetEditState(string formula, string functionName, (string Name, int Index)? argument)
        {
            _editedFormula.Set(formula);
            _functionName.Set(functionName);
            _editedArgument.Set(argument);
        }

        /// <summary>
        /// A new Excel session: the subscribers of an earlier one's add-ins are forgotten, and
        /// nothing is being edited.
        /// </summary>
        public void ForgetSession()
        {
            OnCollectingAdditionalArgumentDescription = null;
            Invalidated = null;
            _functionName.Forget();
            _editedFormula.Forget();
            _editedArgument.Forget();
        }

        /// <summary>Ends editing: every stream goes back to null.</summary>
        public void ClearEditState() => SetEditState(null, null, null);

        /// <summary>
        /// Builds an argument tooltip's extra part: raises
        /// <see cref="OnCollectingAdditionalArgumentDescription"/> and returns the lines the
        /// handlers added.
        /// </summary>
        public List<TextLine> CollectAdditionalArgumentDescription()
        {
            var args = new CollectingArgumentDescriptionEventArgs();
            OnCollectingAdditionalArgumentDescription?.Invoke(this, args);
            return args.AdditionalDescriptionLines;
        }

        /// <summary>
        /// A value that changes over time: a subscriber gets the current value at once, then each
        /// change. Observers are called outside the lock, in the setting thread.
        /// </summary>
        private sealed class CurrentValue<T> : IObservable<T>
        {
            private readonly object _gate = new object();
            private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
            private T _value;

            public void Set(T value)
            {
                IObserver<T>[] observers;
                lock (_gate)
                {
                    if (EqualityComparer<T>.Default.Equals(_value, value))
                    {
                        return;
                    }

                    _value = value;
                    observers = _observers.ToArray();
                }

                foreach (var observer in observers)
                {
                    observer.OnNext(value);
                }
            }

            public void Forget()
            {
                lock (_gate)
                {
                    _observers.Clear();
                    _value = default;
                }
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                if (observer == null) throw new ArgumentNullException(nameof(observer));

                T current;
                lock (_gate)
                {
                    _observers.Add(observer);
                    current = _value;
                }

                observer.OnNext(current);
                return new Subscription(this, observer);
            }

            private void Unsubscribe(IObserver<T> observer)
            {
                lock (_gate)
                {
                    _observers.Remove(observer);
                }
            }

            private sealed class Subscription : IDisposable
            {
                private CurrentValue<T> _owner;
                private readonly IObserver<T> _observer;

                public Subscription(CurrentValue<T> owner, IObserver<T> observer)
                {
                    _owner = owner;
                    _observer = observer;
                }

                public void Dispose() => Interlocked.Exchange(ref _owner, null)?.Unsubscribe(_observer);
            }
        }
    }
}
