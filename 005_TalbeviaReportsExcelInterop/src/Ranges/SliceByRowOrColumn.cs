/*
 * Splits a range that may have several areas into one range per worksheet row or column number.
 * Pieces that share a number across areas are joined with Excel's Union. For example, areas A1:B2
 * and D1:D2 sliced by rows give A1:B1 with D1, then A2:B2 with D2.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
	/// <summary>
	///		Implementation of <see cref="ISliceByRowOrColumn"/>.
	/// </summary>
	public class SliceByRowOrColumn : ISliceByRowOrColumn
	{
		private readonly IGetExcelApplication _getExcelApplication;

		/// <summary>
		///     Creates a new <see cref="SliceByRowOrColumn" /> instance.
		/// </summary>
		public SliceByRowOrColumn(IGetExcelApplication getExcelApplication)
		{
			_getExcelApplication = getExcelApplication;
		}

		/// <inheritdoc />
		public IEnumerable<Range> Slice(Range range, RowsOrColumnsOrientation orientation)
		{
			var individualRowsOrColumns = Enumerable.Empty<Range>();

			foreach (Range area in range.Areas)
			{
				// Cast and Concat defer enumeration, so each area's rows or columns are read only
				// when the result is enumerated.
				individualRowsOrColumns = individualRowsOrColumns
					.Concat(
						orientation == RowsOrColumnsOrientation.Rows
							? area.Rows.Cast<Range>()
							: area.Columns.Cast<Range>());
			}

			// Groups by absolute row or column number. A group with one piece is returned as it
			// is, because Aggregate without a seed calls Union only when there are two or more
			// pieces.
			return individualRowsOrColumns
				.GroupBy(x => orientation == RowsOrColumnsOrientation.Rows ? x.Row : x.Column)
				.Select(group => group.Aggregate((acc, rowOrColumn) =>
					_getExcelApplication.Application.Union(rowOrColumn, acc)));
		}
	}
}
