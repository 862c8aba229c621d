/*
 * Holds one worksheet generated from a blueprint, with the naming template it came from and the
 * parameter values, keyed by name, that were used for it; all values are fixed at construction.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
	public class BlueprintInstance : IBlueprintInstance
	{
		public BlueprintInstance(string worksheetNameTemplate, Worksheet instantiatedWorksheet, IReadOnlyDictionary<string, string> parameters)
		{
			WorksheetNameTemplate = worksheetNameTemplate;
			InstantiatedWorksheet = instantiatedWorksheet;
			Parameters = parameters;
		}

		public string WorksheetNameTemplate { get; }

		public Worksheet InstantiatedWorksheet { get; }

		public IReadOnlyDictionary<string, string> Parameters { get;  }
	}
}
