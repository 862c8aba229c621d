/*
 * Holds the result of parsing a blueprint worksheet name: the source sheet's name, the template
 * for naming generated sheets and the custom column names, all fixed at construction.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
	public class Blueprint : IBlueprint, IWorksheetSelectionItem
	{
		public Blueprint(string originalWorksheetName, string worksheetNameTemplate, IEnumerable<string> customColumnNames)
		{
			SourceWorksheetName = originalWorksheetName;
			WorksheetNameTemplate = worksheetNameTemplate;
			CustomColumnNames = customColumnNames;
		}

		public string SourceWorksheetName { get; }

		public string WorksheetNameTemplate { get; }

		public IEnumerable<string> CustomColumnNames { get; }
	}
}
