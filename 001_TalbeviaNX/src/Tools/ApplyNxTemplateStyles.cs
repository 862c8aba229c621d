/*
 * Fixed NX template formatting for report sheets, titles, header cells and tables, using Calibri
 * and the TemplateColors palette.
 */
using Microsoft.Office.Interop.Excel;
using System;

using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.NX.Tools
{
	public class ApplyNxTemplateStyles : IApplyTemplateStyles
	{
		public void ApplyToSheet(Worksheet sheet)
		{
			// The entire column of A1's entire row is every cell on the sheet, so the white
			// continuous borders and Calibri font cover the whole sheet.
			Range range = ((_Worksheet)sheet).Range["A1"].EntireRow.EntireColumn;

			range.Borders.Color = TemplateColors.White;
			range.Borders.LineStyle = XlLineStyle.xlContinuous;

			range.Font.Name = "Calibri";
		}

		public void ApplyToTitleCell(Range range)
		{
			range.Font.Size = 18;
			range.Font.Bold = true;
			range.Font.Color = TemplateColors.DarkBlue;
		}

		public void ApplyToHeaderTitleCell(Range range)
		{
			range.Font.Bold = true;
			range.Font.Color = TemplateColors.White;
			range.Font.Size = 10;
			range.Interior.Color = TemplateColors.DarkBlue;
		}

		public void ApplyToHeaderValueCell(Range range)
		{
			range.Font.Bold = false;
			range.Font.Size = 10;
			range.Interior.Color = TemplateColors.LightBlue;
		}

		public void ApplyToTable(ListObject table)
		{
			// The built-in light style is set first, so the header formatting below is applied
			// over it.
			table.TableStyle = "TableStyleLight1";

			Range range = table.HeaderRowRange;

			range.Font.Color = TemplateColors.White;
			range.Font.Size = 10;
			range.Interior.Color = TemplateColors.MediumBlue;
		}
	}
}
