using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class DelayService : IDelay
	{
		/// <inheritdoc />
		public Task DelayAsync(TimeSpan delay, CancellationToken token) => Task.Delay(delay, token);
	}
}
