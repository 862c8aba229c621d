/*
 * Closes a workbook without saving and retries up to five times, with a 200 ms pause before every
 * attempt, including the first. A COMException triggers the next attempt; after the fifth failure
 * the method returns without error.
 */
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Talbevia.Reports.ExcelInterop
{
	public class CloseWorkbookService : ICloseWorkbook
	{
		private const int _maxAttemptsToCloseWorkbook = 5;
		private const int _waitBeforeCloseMilliSeconds = 200;

		public void Close(Workbook workbook, string workbookFilePath, bool shouldSaveChanges)
		{
			int attempts = 0;
			while (++attempts <= _maxAttemptsToCloseWorkbook)
			{
				try
				{
					Thread.Sleep(_waitBeforeCloseMilliSeconds);
					workbook.Close(false);
					break;
				}
				catch (COMException)
				{
				}
			}
		}
	}
}
