/*
 * Pairs one cloned worksheet with its name template, which is not yet resolved, and the parameter
 * values for that copy. The parameterizer writes these values into the clone's worksheet-scoped
 * named ranges, and the naming service later resolves the template from them.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public class BlueprintInstance : IBlueprintInstance
    {
        public BlueprintInstance(
            string worksheetNameTemplate, 
            Worksheet instantiatedWorksheet, 
            IReadOnlyDictionary<string, string> parameters)
        {
            WorksheetNameTemplate = worksheetNameTemplate;
            InstantiatedWorksheet = instantiatedWorksheet;
            Parameters = parameters;
        }

        public string WorksheetNameTemplate { get; }

        public Worksheet InstantiatedWorksheet { get; }

        public IReadOnlyDictionary<string, string> Parameters { get; }
    }
}
