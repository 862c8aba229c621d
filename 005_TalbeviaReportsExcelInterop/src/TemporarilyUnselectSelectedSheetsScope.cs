using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ResourceManagement;

using Window = Microsoft.Office.Interop.Excel.Window;

namespace Talbevia.Reports.ExcelInterop
{
	/// <summary>
	/// When sheets are grouped, reduces the selection to the active sheet on creation and restores
	/// the group on dispose.
	/// </summary>
	public class TemporarilyUnselectSelectedSheetsScope : ManagedDisposableBase, ITemporarilyUnselectSelectedSheetsScope
	{
		private readonly ISpecializeComException _specializeComException;
		private readonly IEnumerable<string> _selectedSheets;
		private readonly Window _activeWindow;

		public TemporarilyUnselectSelectedSheetsScope(
			IGetExcelApplication getExcelApplication,
			ISpecializeComException specializeComException)
		{
			_specializeComException = specializeComException;
			_activeWindow = getExcelApplication.Application.ActiveWindow;

			// If there is no grouping, nothing is cached and dispose does nothing.
			if (_activeWindow.SelectedSheets.Count <= 1)
				return;


			// we need to cache names because we will attempt
			// to unselect the worksheet that we just unselected
			// which will discard the grouping and reselect only the active sheet
			_selectedSheets = _activeWindow
				.SelectedSheets
				.Cast<object>()
				.Select(x =>
				{
					//note that this code executes on main thread
					return x switch
					{
						Worksheet worksheet => worksheet.Name,
						Chart chart => chart.Name,
						_ => throw new InvalidOperationException("Unexpected sheet type")
					};
				})
				.ToArray();

			// we need to keep active sheet, so we select it again
			_activeWindow.ActiveSheet.Select();
		}

		/// <summary>
		/// The first Select call replaces the current selection and later ones add to it, which
		/// rebuilds the group.
		/// </summary>
		protected override void OnDispose()
		{
			if (_selectedSheets == null)
				return;

			var parentWorkbook = (Workbook)_activeWindow.Parent;

			var i = 0;
			foreach (var selectedSheetName in _selectedSheets)
			{
				try
				{
					// Each sheet is looked up by name in the active window's workbook, so a
					// renamed or deleted sheet fails the lookup.
					var sheet = parentWorkbook.Sheets[selectedSheetName];

					var isFirst = i == 0;
					switch (sheet)
					{
						case Worksheet worksheet:
							worksheet.Select(isFirst);
							break;
						case Chart chart:
							chart.Select(isFirst);
							break;
					}

					// Only increments after a successful select, so if the first lookup fails, the
					// next found sheet still replaces the selection.
					i++;
				}
				catch (COMException exception) when (_specializeComException.Specialize(exception) is BadIndexComException)
				{
					// this gets thrown in rare cases, when the name
					// in the selected sheets collection is different
					//
					// doesn't seem to correlate with applying LC
					//
					// https://forum.exceldna.com/t/internal-com-exception-when-selecting-worksheets/982
				}
			}
		}
	}
}
