/*
 * Rx helpers for awaiting the next element, rate-limiting a stream and running async work per
 * element. NextAsync turns one notification into a task. SampleFirst and ThrottleFirst pass the
 * first element and drop the ones that follow it for a period. ProcessEvery runs workers one after
 * another, while ProcessLatest cancels the running worker when a new element arrives. The Process
 * methods are lazy: nothing runs until the returned observable is subscribed.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util.Concurrency
{
    public static class ObservableExtensions
    {
        public static Task NextAsync<TElement>(this IObservable<TElement> observable, CancellationToken? cancellationToken = default)
        {
            // The task completes on the first element, faults on an error, and is canceled when
            // the sequence completes empty or the token fires.
            var taskCompletionSource = new TaskCompletionSource<bool>();
            IDisposable subscription = null;
            // The registration is disposed once the task finishes, so the callback does not stay
            // attached to the token.
            if (cancellationToken != null)
            {
                var registration = cancellationToken.Value.Register(() =>
                {
                    subscription?.Dispose();
                    taskCompletionSource.TrySetCanceled();
                });
                taskCompletionSource.Task.ContinueWith(_ => registration.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
            }
            // The ?. guards cover callbacks that fire during Subscribe, before subscription has
            // been assigned.
            subscription = observable.Subscribe(element =>
            {
                subscription?.Dispose();
                taskCompletionSource.TrySetResult(true);
            }, exception =>
            {
                subscription?.Dispose();
                taskCompletionSource.TrySetException(exception);
            }, () =>
            {
                subscription?.Dispose();
                taskCompletionSource.TrySetCanceled();
            });

            return taskCompletionSource.Task;
        }

        public static IObservable<TElement> SampleFirst<TElement>(
            this IObservable<TElement> source,
            TimeSpan sampleDuration,
            IScheduler scheduler
        )
        {
            // Each window closes when the delayed copy of the source produces an element, so a
            // window lasts about sampleDuration after an element. Only the first element of each
            // window is passed on, and the followers in the same window are dropped.
            return source.Publish(publishedSource =>
                from _ in publishedSource.Window(() => publishedSource.Delay(sampleDuration, scheduler))
                from s in _.Take(1)
                select s
            );
        }

        public static IObservable<T> ThrottleFirst<T>(
            this IObservable<T> source,
            TimeSpan delay,
            IScheduler scheduler)
        {
            // Passes one element, ignores the source until delay has elapsed, then repeats. For
            // example, with a 1 s delay, elements at 0, 0.5 and 1.5 s yield those at 0 and 1.5 s.
            // The outer TakeUntil ends the output when the source completes.
            return source.Publish(publishedSource =>
                publishedSource.Take(1).Concat(publishedSource.IgnoreElements()
                    .TakeUntil(Observable.Return(default(T)).Delay(delay, scheduler))).Repeat()
                    .TakeUntil(publishedSource.IgnoreElements().Concat(Observable.Return(default(T)))));
        }

        public static IObservable<Unit> ProcessEvery<TElement>(this IObservable<TElement> observable, Action<TElement> worker, Action<Exception> handleException = null)
        {
            return ProcessEvery(observable, element =>
            {
                worker(element);
                return Task.CompletedTask;
            }, handleException);
        }

        public static IObservable<Unit> ProcessEvery<TElement>(this IObservable<TElement> observable, Func<TElement, Task> worker, Action<Exception> handleException = null)
        {
            // Concat subscribes to each FromAsync only after the previous one has finished, so
            // workers run in arrival order, one at a time. A worker exception goes to
            // handleException, or is dropped when that is null, and does not end the stream.
            return observable.Select(element => Observable.FromAsync(async () =>
            {
                try
                {
                    await worker(element);
                }
                catch (Exception ex)
                {
                    handleException?.Invoke(ex);
                }
            })).Concat();
        }

        public static IObservable<Unit> ProcessLatest<TElement>(this IObservable<TElement> observable, Func<TElement, CancellationToken, Task> longRunningProcess, Action<Exception> handleException = null)
        {
            // Switch unsubscribes from the running inner observable when a new element arrives,
            // which cancels its token. The resulting cancellation and disposal exceptions are
            // swallowed; other exceptions go to handleException.
            return observable.Select(element => Observable.FromAsync(async token =>
            {
                try
                {
                    await longRunningProcess(element, token);
                }
                catch (OperationCanceledException) { }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    handleException?.Invoke(ex);
                }

                return Unit.Default;
            })).Switch();
        }

        public static IObservable<Unit> ProcessLatestIgnoringExceptions<TElement>(this IObservable<TElement> observable, Func<TElement, CancellationToken, Task> longRunningProcess)
        {
            // Every exception, cancellation included, is caught inside the process, so nothing
            // reaches ProcessLatest's handler.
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
