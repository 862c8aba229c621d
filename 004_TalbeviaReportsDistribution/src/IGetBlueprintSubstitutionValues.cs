/*
 * Given a blueprint and its custom column values, yields a sequence of substitution maps, each a
 * read-only string-to-string dictionary.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public interface IGetBlueprintSubstitutionValues
    {
        IEnumerable<IReadOnlyDictionary<string, string>> GetAllPossibleSubstitutionValues(IBlueprint blueprint, IReadOnlyDictionary<string, object> customColumns);
    }
}
