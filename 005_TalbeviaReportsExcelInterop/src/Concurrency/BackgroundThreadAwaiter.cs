/*
 * Makes an awaitable that moves the rest of an async method off the current thread unless
 * VBA-originated code is running. When the VBA flag is set, IsCompleted is true and the await
 * continues synchronously on the caller's thread; otherwise the compiler calls OnCompleted and the
 * continuation is handed to the injected executor.
 */
using System;
using System.Runtime.CompilerServices;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class BackgroundThreadAwaiter : IBackgroundThreadAwaiter
	{
		private readonly IIsVbaExecutionContext _isVbaExecutionContext;
		private readonly IAsyncExecutor _asyncExecutor;

		/// <inheritdoc />
		public BackgroundThreadAwaiter(IIsVbaExecutionContext isVbaExecutionContext, IAsyncExecutor asyncExecutor)
		{
			_isVbaExecutionContext = isVbaExecutionContext;
			_asyncExecutor = asyncExecutor;
		}

		public bool IsCompleted => _isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere;

		/// <inheritdoc />
		public IAwaiter GetAwaiter()
		{
			return this;
		}

		/// <inheritdoc />
		public void GetResult()
		{
		}

		/// <inheritdoc />
		public void OnCompleted(Action continuation) => _asyncExecutor.ExecuteAsync(continuation);
	}
}
