/*
 * Splits a tab selection string on semicolons and turns each non-blank, trimmed entry into either
 * a parsed blueprint or a plain worksheet item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Distribution
{
    public class ParseWorksheetSelectionService : IParseWorksheetSelection
    {
        private readonly ITryParseAsBlueprint _tryParseAsBlueprint;

        public ParseWorksheetSelectionService(ITryParseAsBlueprint tryParseAsBlueprint)
        {
            _tryParseAsBlueprint = tryParseAsBlueprint;
        }
        
        public IEnumerable<IWorksheetSelectionItem> Parse(
            string worksheetSelectionString)
        {
            // Evaluated lazily, so parsing happens on enumeration. For example, "Summary;
            // Sales[Region];;" gives a plain Summary item and a Sales blueprint, and the empty
            // entries are dropped.
            return 
                worksheetSelectionString
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Trim())
                    .Select<string, IWorksheetSelectionItem>(x =>
                    {
                        // Parse each semicolon separated distribution/selection tab as a blueprint worksheet name, if syntax is used
                        var parsedBlueprint = _tryParseAsBlueprint.TryParse(x);
                        // Entries that do not match the blueprint pattern, such as "Sheet[a", are
                        // kept as plain worksheet names.
                        if (parsedBlueprint != null)
                        {
                            return parsedBlueprint;
                        }

                        return new NonBlueprintWorksheetSelectionItem(x);
                    });
        }
    }
}
