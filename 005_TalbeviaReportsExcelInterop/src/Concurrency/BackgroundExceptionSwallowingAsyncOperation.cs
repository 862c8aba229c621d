/*
 * Repeats an async worker in the background until disposed. The first run starts from the
 * constructor, and after each run ends, successfully or not, a one-shot timer is restarted so the
 * next run begins one Interval later. Runs therefore never overlap, and the gap is measured from
 * the end of one run rather than its start. Any exception from the worker is discarded, including
 * one thrown before its task is returned.
 */
using Autofac;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ResourceManagement;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class BackgroundExceptionSwallowingAsyncOperation : ManagedDisposableBase, IBackgroundExceptionSwallowingAsyncOperation
	{
		private readonly Func<Task> _workerFactory;
		private readonly Timer _timer;

		/// <inheritdoc />
		public BackgroundExceptionSwallowingAsyncOperation(BackgroundOperationOptions options)
		{
			_workerFactory = options.WorkerFactory;
			// AutoReset false makes the timer fire once per Start, which is what keeps runs
			// sequential.
			_timer = new Timer(options.Interval.TotalMilliseconds)
			{
				AutoReset = false,
				Enabled = false
			};
			_timer.Elapsed += OnTimerElapsed;
			// The worker is invoked before the constructor returns, so it may already be running
			// when the caller gets the instance.
			PerformOnceAsync();
		}

		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			PerformOnceAsync();
		}

		private async void PerformOnceAsync()
		{
			try
			{
				await _workerFactory();
			}
			catch (Exception)
			{
			}

			// Checked after the run, so disposing mid-run stops the cycle instead of scheduling
			// another run.
			if (IsDisposed == false)
			{
				_timer.Start();
			}
		}

		/// <inheritdoc />
		protected override void OnDispose()
		{
			// With the handler detached, an Elapsed event that is already pending no longer starts
			// a run.
			_timer.Elapsed -= OnTimerElapsed;
		}
	}
}
