/*
 * Queues an action through Excel-DNA to run later in Excel's macro context; the caller returns
 * immediately and gets no result or exception back.
 */
using ExcelDna.Integration;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class DangerousRunInMacroContextService : IDangerousRunInMacroContext
	{
		/// <inheritdoc />
		public void BeginInvoke(Action action)
		{
			ExcelAsyncUtil.QueueAsMacro(() => action());
		}
	}
}
