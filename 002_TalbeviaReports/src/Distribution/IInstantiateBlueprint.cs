/*
 * Instantiates a blueprint inside a workbook as an async stream of instances, driven by a
 * collection of string-keyed parameter tuples.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
public interface IInstantiateBlueprint
{
IAsyncEnumerable< IBlueprintInstance > InstantiateAsync( Workbook workbook , IBlueprint blueprint , IEnumerable< IReadOnlyDictionary< string , string > > allPossibleParameterTuples );
}
}
