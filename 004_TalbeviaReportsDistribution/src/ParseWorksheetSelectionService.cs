/*
 * Turns a semicolon-separated worksheet selection string into selection items in input order. Each
 * trimmed, non-blank entry becomes the blueprint returned by the blueprint parser when it
 * recognises the entry, and otherwise becomes a plain named-worksheet item.
 */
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

        public IEnumerable<IWorksheetSelectionItem> Parse(string worksheetSelectionString)
        {
            // Split runs at once, so a null string throws here, but the rest is a deferred query
            // and TryParse runs again on each enumeration.
            return
                worksheetSelectionString
                    .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Trim())
                    .Select(x =>
                    {
                        var blueprintSelectionItem = _tryParseAsBlueprint.TryParse(x);
                        if (blueprintSelectionItem != null)
                            return blueprintSelectionItem;

                        // The cast gives both branches the common type IWorksheetSelectionItem, so
                        // the lambda's return type can be inferred.
                        return (IWorksheetSelectionItem)new NonBlueprintWorksheetSelectionItem(x);
                    });
        }
    }
}
