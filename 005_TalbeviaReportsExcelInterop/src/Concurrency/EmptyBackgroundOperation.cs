/*
 * A background-operation handle that runs nothing; disposing it only suppresses finalization.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public sealed class EmptyBackgroundOperation : IBackgroundExceptionSwallowingAsyncOperation
	{
		/// <inheritdoc />
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
