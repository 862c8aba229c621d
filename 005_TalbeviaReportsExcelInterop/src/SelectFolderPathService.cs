/*
 * Shows a folder picker owned by the active window, on the main thread, and returns the chosen
 * folder path.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.WindowsAPICodePack.Dialogs;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
	[ExcludeFromCodeCoverage]
	public class SelectFolderPathService : ISelectFolderPath
	{
		private readonly IMainThreadAssert _mainThreadAssert;
		private readonly IGetActiveWindowHandle _getActiveWindowHandle;

		public SelectFolderPathService(IMainThreadAssert mainThreadAssert, IGetActiveWindowHandle getActiveWindowHandle)
		{
			_mainThreadAssert = mainThreadAssert;
			_getActiveWindowHandle = getActiveWindowHandle;
		}

		public string SelectFolderPath()
		{
			_mainThreadAssert.EnsureThreadIsMain();
			using var dialog =
				new CommonOpenFileDialog
				{
					IsFolderPicker = true
				};

			// Any result other than Ok, and a blank path below, yields null; the using declaration
			// disposes the dialog on every return path.
			if (dialog.ShowDialog(_getActiveWindowHandle.ActiveWindowHandle) != CommonFileDialogResult.Ok)
				return null;

			if (string.IsNullOrWhiteSpace(dialog.FileName))
				return null;

			return dialog.FileName;
		}
	}
}
