/*
 * Rx helpers that turn observables into tasks and drive asynchronous work from a stream. NextAsync
 * turns one emission into a Task. ThrottleFirst thins a stream by keeping the first value of each
 * period. ProcessEvery runs one task per element, one after another. ProcessLatest lets each new
 * element cancel the older run. No method keeps state between calls; each subscription gets its
 * own published source or completion source.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Pushes Unit.Default, for subjects used only as signals.
        /// </summary>
        public static void Emit(this Subject<Unit> subject)
        {
            subject.OnNext(Unit.Default);
        }

        /// <summary>
        /// The task completes on the first element and faults with the stream's error. It is
        /// cancelled when the stream completes without an element or when the token fires. The
        /// element's value is discarded.
        /// </summary>
        public static Task NextAsync<TElement>(
            this IObservable<TElement> observable,
            CancellationToken? cancellationToken = null)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            IDisposable? subscription = null;

            // Without a token the task can end only through the stream, so a silent stream leaves
            // it pending.
            if (cancellationToken != null)
            {
                // The registration is disposed once the task is set, so the callback does not stay
                // tied to the token.
                var registration = cancellationToken.Value.Register(() =>
                {
                    subscription?.Dispose();
                    // Try* calls are used because the token callback and the stream callbacks can
                    // race, and only the first one sets the task.
                    taskCompletionSource.TrySetCanceled();
                });
                taskCompletionSource.Task.ContinueWith(_ => registration.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
            }

            subscription = observable.Subscribe(
                element =>
                {
                    // Disposing inside OnNext ends the subscription after the first element. The
                    // null check covers an element that arrives while Subscribe is still running.
                    subscription?.Dispose();
                    taskCompletionSource.TrySetResult(true);
                },
                exception =>
                {
                    subscription?.Dispose();
                    taskCompletionSource.TrySetException(exception);
                },
                () =>
                {
                    subscription?.Dispose();
                    taskCompletionSource.TrySetCanceled();
                });

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Unlike <see cref="Observable.Sample{TSource}(System.IObservable{TSource},System.TimeSpan)"/>, which samples the latest value, this
        /// operator samples the first encountered value. 
        /// </summary>
        public static IObservable<TElement> SampleFirst<TElement>(
            this IObservable<TElement> source,
            TimeSpan sampleDuration,
            IScheduler scheduler)
        {
            // Unlike the sample operator, this operator cares about the first encountered value and ignores the latest value,
            // so it should ignore the issue:
            // https://stackoverflow.com/questions/14108433/how-to-use-sample-on-ienumerableint-correctly-using-threading-timer-as-the-sam
            return source.Publish(publishedSource => publishedSource
                .Window(() => publishedSource.Delay(sampleDuration, scheduler))
                // ReSharper disable once MethodHasAsyncOverload ~returns IObservable<IObservable<TElement>>, not IEnumerable
                .SelectMany(x => x.Take(1)));
        }

        /// <summary>
        /// Similar with throttle but emits first value.
        /// Useful when we want to have at least value for each data source e.g. number processed
        /// Inspired by: http://www.interact-sw.co.uk/iangblog/2017/08/15/rx-throttlefirst
        /// </summary>
        public static IObservable<T> ThrottleFirst<T>( this IObservable<T> source, TimeSpan delay, IScheduler scheduler )
        {
            // Publish shares one source subscription. Each round takes one element, then ignores
            // the source until delay elapses, and Repeat starts the next round. The outer
            // TakeUntil fires when the source completes. Example with a 1 s delay and values at 0,
            // 0.3 and 1.2 s: 0 is emitted, 0.3 falls in the quiet period, and 1.2 opens a new
            // round and is emitted.
            return source.Publish( publishedSource =>
                Observable.Concat ( publishedSource.Take(1), publishedSource
                    .IgnoreElements()
                    .TakeUntil(Observable.Return(default(T)).Delay(delay, scheduler)))
                .Repeat()
                .TakeUntil(publishedSource.IgnoreElements().Concat(Observable.Return(default(T))))
            );
        }

        /// <summary>
        /// Wraps the action in a completed task, so ordering and error handling match the
        /// task-based overload.
        /// </summary>
        public static IObservable<Unit> ProcessEvery<TElement>(
            this IObservable<TElement> observable,
            Action<TElement> worker,
            Action<Exception>? handleException = null)
        {
            return observable.ProcessEvery(element =>
            {
                worker(element);
                return Task.CompletedTask;
            }, handleException);
        }

        public static IObservable<Unit> ProcessEvery<TElement>(
            this IObservable<TElement> observable,
            Func<TElement, Task> worker,
            Action<Exception>? handleException = null)
        {
            // FromAsync starts the worker only when Concat subscribes to it, so workers run one at
            // a time in arrival order. A failing worker goes to handleException, or is dropped
            // when that is null. It still yields a Unit, so the stream keeps going.
            return observable.Select(element => Observable.FromAsync(async () =>
                {
                    try
                    {
                        await worker(element);
                    }
                    catch (Exception exception)
                    {
                        handleException?.Invoke(exception);
                    }
                }))
                .Concat();
        }

        public static IObservable<Unit> ProcessLatest<TElement>(
            this IObservable<TElement> observable,
            Func<TElement, CancellationToken, Task> longRunningProcess,
            Action<Exception>? handleException = null)
        {
            // Switch drops the previous inner observable when a new element arrives, which cancels
            // the token FromAsync gave that run. Cancellation and disposal exceptions, bare or all
            // wrapped in an AggregateException, count as a quiet abort. Only runs that finish
            // without throwing pass the Where.
            return observable
                .Select(element => Observable.FromAsync(async cancellationToken =>
                {
                    var isSuccessful = false;

                    try
                    {
                        await longRunningProcess(element, cancellationToken);
                        isSuccessful = true;
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (AggregateException exception)
                    when (exception.InnerExceptions.All(x => x is OperationCanceledException || x is ObjectDisposedException))
                    {
                    }
                    catch (Exception exception)
                    {
                        handleException?.Invoke(exception);
                    }

                    return isSuccessful;
                }))
                .Switch()
                .Where(isSuccessful => isSuccessful)
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Every exception of the process is swallowed before ProcessLatest sees it, so nothing is
        /// reported.
        /// </summary>
        public static IObservable<Unit> ProcessLatestIgnoringExceptions<TElement>(
            this IObservable<TElement> observable,
            Func<TElement, CancellationToken, Task> longRunningProcess)
        {
            // Because the wrapper catches everything, ProcessLatest sees every run that is not
            // superseded as successful, so a failed run still emits a Unit.
            return observable.ProcessLatest(async (element, token) =>
            {
                try
                {
                    await longRunningProcess(element, token);
                }
                catch
                {
                    // ignored
                }
            });
        }
    }
}
