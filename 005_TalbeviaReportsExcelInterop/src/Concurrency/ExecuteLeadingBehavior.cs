using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <summary>
	///   Simple debouncing of the operation that allows the first execution,
	///   but excludes subsequent executions until the async delegate finishes.
	/// </summary>
	/// <remarks>
	///   This is the 'leading' implementation and not the 'trailing', which
	///   would wait for the current execution to finish and then run on the last
	///   invocation.
	/// </remarks>
	public class ExecuteLeadingBehavior
	{
		/// <summary>
		/// This is not thread-safe: it assumes calls come from a single thread, otherwise two
		/// workers could both pass the check.
		/// </summary>
		private bool _isExecuting;

		public async Task ExecuteIfNeeded(Func<Task> worker)
		{
			if (_isExecuting)
			{
				return;
			}

			try
			{
				_isExecuting = true;
				await worker();
			}
			finally
			{
				// The flag is reset even when the worker throws, so a failure does not block later
				// runs.
				_isExecuting = false;
			}
		}
	}
}
