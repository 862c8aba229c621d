/*
 * Provides an awaitable that is always complete, so awaiting it continues synchronously;
 * OnCompleted, if called anyway, runs the continuation inline.
 */
using System;
using System.Runtime.CompilerServices;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class ImmediateAwaiter : IImmediateAwaiter
	{
		public bool IsCompleted => true;

		/// <inheritdoc />
		public void OnCompleted(Action continuation)
		{
			continuation();
		}
		
		/// <inheritdoc />
		public void GetResult()
		{

		}

		/// <inheritdoc />
		public IAwaiter GetAwaiter()
		{
			return this;
		}
	}
}
