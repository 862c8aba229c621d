using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.EnumerableExtensions;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Expands a blueprint's parameters into every combination of their configured options.
    /// </summary>
    public class GetBlueprintSubstitutionValuesService : IGetBlueprintSubstitutionValues
    {
        private readonly IGetAllCrossProductTuples _getAllCrossProductTuples;

        public GetBlueprintSubstitutionValuesService(IGetAllCrossProductTuples getAllCrossProductTuples)
        {
            _getAllCrossProductTuples = getAllCrossProductTuples;
        }

        public IEnumerable<IReadOnlyDictionary<string, string>> GetAllPossibleSubstitutionValues(IBlueprint blueprint, IReadOnlyDictionary<string, object> customColumns)
        {
            var parameterOptions = new Dictionary<string, IEnumerable<string>>();

            foreach (var customColumnName in blueprint.CustomColumnNames) // Iterates over each parameter (custom column) in the source worksheet name square brackets
            {
                // Ignore case here, but also allow blueprint parameter as contained
                var dataSourceColumnNameCorrespondingToBlueprintParameter =
                    customColumns.Keys
                        .Where(x => x.Trim().Equals(customColumnName, StringComparison.OrdinalIgnoreCase))
                        .FirstOrDefault();

                if (dataSourceColumnNameCorrespondingToBlueprintParameter == null)
                {
                    // User did not set a customColumn with a name of any custom column in the worksheet name syntax 
                    throw new BlueprintCustomColumnDoesNotExistException(blueprint.SourceWorksheetName, customColumnName);
                }

                // The values of this custom column are separated by '#'
                var parameterOptionsSplitCharacter = '#';
                // The value is split on '#', so "A#B" gives two options; no empty entries are
                // dropped, and "A##B" gives three.
                var parameterOptionsForCurrentParameter = (customColumns[dataSourceColumnNameCorrespondingToBlueprintParameter])
                    .ToString()
                    .Split(new[] { parameterOptionsSplitCharacter });

                // Map current parameter to all its options
                parameterOptions[customColumnName] = parameterOptionsForCurrentParameter;
            }

            // We take the column names of the custom columns used and sort them ascending.
            // This ensures the iteration order is deterministic in Excel, ensuring errors due to the wrong custom column output 
            // being accessed in configuration sheets are easy to resolve.
            var columnNamesSortedAscending = parameterOptions.Keys.OrderBy(x => x).ToArray();

            var combinedIterations = _getAllCrossProductTuples
                .GetAllCrossProductTuples(parameterOptions.OrderBy(pair => pair.Key).Select(pair => pair.Value));

            // With parameters [x: 1#2] and [y: a#b], four dictionaries are produced, one for each
            // x,y pair.
            foreach (var iteration in combinedIterations)
            {
                var blueprintInstanceParameters = new Dictionary<string, string>();

                iteration.ForEach((value, index) =>
                {
                    blueprintInstanceParameters[columnNamesSortedAscending[index]] = value;
                });

                // Results are lazy and rebuilt on each enumeration.
                yield return blueprintInstanceParameters;
            }
        }
    }
}
