/*
 * Passes the value of each cell in a range that may have several areas to a handler. It goes area
 * by area, and row by row within an area, and stops as soon as the handler returns Break. Each
 * area's Value2 is read in one call: a multi-cell area gives a 2-D array and a single cell gives
 * one value.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
	/// <summary>
	///		Implementation of <see cref="IIterateRangeValues"/>.
	/// </summary>
	public class IterateRangeValuesService : IIterateRangeValues
	{
		/// <inheritdoc />
		public void Iterate(Microsoft.Office.Interop.Excel.Range range, Func<dynamic, IterationNextStep> cellValueHandler)
		{
			foreach (Microsoft.Office.Interop.Excel.Range area in range.Areas)
			{
				if (IterateArea(area, cellValueHandler) == IterationNextStep.Break)
				{
					break;
				}
			}
		}

		private static IterationNextStep IterateArea(
			Microsoft.Office.Interop.Excel.Range area,
			Func<dynamic, IterationNextStep> cellValueHandler)
		{
			if (area.Value2 is object[,] matrix)
			{
				// Bounds are read rather than assumed to start at zero, because Excel returns
				// these arrays starting at 1.
				var firstRow = matrix.GetLowerBound(0);
				var lastRow = matrix.GetUpperBound(0);
				var firstColumn = matrix.GetLowerBound(1);
				var lastColumn = matrix.GetUpperBound(1);

				for (var row = firstRow; row <= lastRow; row++)
				{
					for (var column = firstColumn; column <= lastColumn; column++)
					{
						var value = matrix[row, column];
						if (cellValueHandler(value) == IterationNextStep.Break)
						{
							return IterationNextStep.Break;
						}
					}
				}

				return IterationNextStep.Continue;
			}

			// A value that is not an array, such as a single cell's 44, reaches the handler once,
			// and the handler's answer decides whether later areas run.
			return cellValueHandler(area.Value2);
		}
	}
}
