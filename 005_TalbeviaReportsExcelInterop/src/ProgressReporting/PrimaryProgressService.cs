/*
 * Publishes primary progress text through a subject: ReportProgress pushes each text to the
 * current subscribers of PrimaryProgress. Dispose releases the subject, after which Rx rejects
 * further reports.
 */
using System;
using System.Reactive.Subjects;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    public sealed class PrimaryProgressService : IPrimaryProgressEventSource, IPrimaryProgressObservable, IDisposable
    {
        private readonly Subject<string> _primaryProgress = new Subject<string>();

        public IObservable<string> PrimaryProgress => _primaryProgress;

        public void ReportProgress(string text)
        {
            _primaryProgress.OnNext(text);
        }

        public void Dispose()
        {
            _primaryProgress.Dispose();
        }
    }
}
