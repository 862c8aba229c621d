/*
 * Holds the parsed form of a blueprint selection entry: the worksheet to copy, the name template
 * for each copy, and the custom column names whose values decide how many copies are made.
 */
using System.Collections.Generic;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Distribution
{
    public class Blueprint : IBlueprint
    {
        public Blueprint(
            string originalWorksheetName, 
            string worksheetNameTemplate,
            IEnumerable<string> customColumnNames)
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
