/*
 * Publishes gentle progress text through a subject: ReportProgress pushes each text to whoever is
 * subscribed to GentleProgress at that moment, and nothing is replayed to later subscribers.
 */
using System;
using System.Reactive.Subjects;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    public sealed class GentleProgressService : IGentleProgressEventSource, IGentleProgressObservable, IDisposable
    {
        private readonly Subject<string> _gentleProgress = new Subject<string>();

        public IObservable<string> GentleProgress => _gentleProgress;

        public void ReportProgress(string text)
        {
            _gentleProgress.OnNext(text);
        }

        public void Dispose()
        {
            _gentleProgress.Dispose();
        }
    }
}
