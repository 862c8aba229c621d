/*
 * Supplies Excel-DNA's main managed thread id, read on first access and cached by the thread-safe
 * Lazy afterwards.
 */
using ExcelDna.Integration;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class GetMainThreadIdService : IGetMainThreadId
	{
		public int MainThreadId => _mainThreadId.Value;

		private readonly Lazy<int> _mainThreadId = new Lazy<int>(() => ExcelDnaUtil.MainManagedThreadId);
	}
}
