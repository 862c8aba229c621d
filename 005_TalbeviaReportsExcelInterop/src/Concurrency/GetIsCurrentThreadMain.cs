/*
 * Tells whether the caller is on the main thread by comparing the current managed thread id with
 * the main thread id, reading both providers on every access.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class GetIsCurrentThreadMain : IGetIsCurrentThreadMain
	{
		private readonly IGetCurrentThreadId _getCurrentThreadId;
		private readonly IGetMainThreadId _getMainThreadId;

		public GetIsCurrentThreadMain(
			IGetCurrentThreadId getCurrentThreadId,
			IGetMainThreadId getMainThreadId)
		{
			_getCurrentThreadId = getCurrentThreadId;
			_getMainThreadId = getMainThreadId;
		}

		/// <inheritdoc />
		public bool IsCurrentThreadMain => _getCurrentThreadId.CurrentThreadId == _getMainThreadId.MainThreadId;
	}
}
