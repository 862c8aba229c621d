/*
 * Runs an action on the UI side, choosing between inline execution and dispatcher queuing by the
 * VBA execution flag.
 */
using ExcelDna.Integration;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class DangerousRunOnMainThreadService : IDangerousRunOnMainThread
	{
		private readonly IIsVbaExecutionContext _isVbaExecutionContext;

		/// <inheritdoc />
		public DangerousRunOnMainThreadService(IIsVbaExecutionContext isVbaExecutionContext)
		{
			_isVbaExecutionContext = isVbaExecutionContext;
		}

		/// <inheritdoc />
		public void BeginInvoke(Action action)
		{
			if (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
			{
				//we're on main thread, just run instantly
				action();
			}
			else
			{
				// MvvmLight's DispatcherHelper posts the action to the dispatcher it was
				// initialized with and does not wait for the action to finish.
				DispatcherHelper.RunAsync(action);
			}
		}
	}
}
