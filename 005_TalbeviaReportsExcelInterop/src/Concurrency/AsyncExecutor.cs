/*
 * Offloads work to the thread pool with Task.Run and returns the resulting task without awaiting
 * it.
 */
using ExcelDna.Integration;
using Talbevia.Reports.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class AsyncExecutor : IAsyncExecutor
	{
		/// <inheritdoc />
		public Task ExecuteAsync(Func<Task> taskFactory)
		{
			// Task.Run's Func<Task> overload returns a proxy task that completes only when the
			// task produced by the factory completes, so that task's faults surface here.
			return Task.Run(taskFactory);
		}

		/// <inheritdoc />
		public Task ExecuteAsync(Action action)
		{
			return Task.Run(action);
		}
	}
}
