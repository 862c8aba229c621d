/*
 * Produces a sequence of string-to-string maps from a blueprint and a read-only map of custom
 * column objects.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
public interface IGetBlueprintSubstitutionValues
{
IEnumerable< IReadOnlyDictionary< string , string > > GetAllPossibleSubstitutionValues( IBlueprint worksheetBlueprint , IReadOnlyDictionary< string , object > customColumns );
}
}
