/*
 * Renames a worksheet, on the main thread, to a legal and unique name. The input is cut to 31
 * characters and each of \ / ? * [ ] : becomes a dash. If the workbook already has a sheet with
 * that name, a counter suffix starting at (2) is added.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Text.RegularExpressions;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
	public class SafeSetWorksheetNameService : ISafeSetWorksheetName
	{
		private readonly IMainThreadAssert _mainThreadAssert;
		private readonly IFindWorksheet _findWorksheet;

		public SafeSetWorksheetNameService(IMainThreadAssert mainThreadAssert, IFindWorksheet findWorksheet)
		{
			_mainThreadAssert = mainThreadAssert;
			_findWorksheet = findWorksheet;
		}

		public void SafeSetName(Workbook workbook, Worksheet worksheet, string unsafeName)
		{
			_mainThreadAssert.EnsureThreadIsMain();
			// truncate
			var sanitizedName = unsafeName.Substring(0, Math.Min(unsafeName.Length, 31));
			// sanitize for worksheet name
			sanitizedName = Regex.Replace(sanitizedName, @"[\\\/\?\*\[\]\:]", "-");

			if (_findWorksheet.Find(workbook, sanitizedName) != null)
			{
				// disambiguate
				string potentialName;
				var counter = 2;
				
				do
				{
					var suffixID = $"({counter})";
					// The base is shortened so that base plus suffix stays within 31 characters;
					// for example, the 4-character "(10)" leaves 27 characters for the base.
					var actualName = sanitizedName.Substring(0, Math.Min(sanitizedName.Length, 31 - suffixID.Length));
					potentialName = $"{actualName}{suffixID}";
					counter++;
				} while (_findWorksheet.Find(workbook, potentialName) != null);
				
				sanitizedName = potentialName;
			}

			worksheet.Name = sanitizedName;
		}
	}
}
