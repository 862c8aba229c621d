using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class GetCurrentThreadIdService : IGetCurrentThreadId
	{
		/// <inheritdoc />
		public int CurrentThreadId => System.Environment.CurrentManagedThreadId;
	}
}
