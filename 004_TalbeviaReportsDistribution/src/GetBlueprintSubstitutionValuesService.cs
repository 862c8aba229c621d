/*
 * Turns a blueprint's custom column cells into every combination of substitution values. Each
 * named column's cell text is split on unescaped hashes into a list of values. The injected
 * cross-product service then combines the lists, and each combination is yielded as a dictionary
 * from column name to value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Util.EnumerableExtensions;

namespace Talbevia.Reports.Distribution {
    public class GetBlueprintSubstitutionValuesService : IGetBlueprintSubstitutionValues {
        public GetBlueprintSubstitutionValuesService(IGetAllCrossProductTuples getAllCrossProductTuples) {
            _getAllCrossProductTuples = getAllCrossProductTuples;
        }
        
        /// <summary>
        /// Runs lazily as an iterator, so a missing column only throws once enumeration begins.
        /// Each yielded dictionary is a fresh instance keyed by the blueprint's column names.
        /// </summary>
        public IEnumerable<IReadOnlyDictionary<string, string>> GetAllPossibleSubstitutionValues(IBlueprint blueprint, IReadOnlyDictionary<string, object> customColumns) {
            var columns = new Dictionary<string, IEnumerable<string>>();

            foreach (string columnName in blueprint.CustomColumnNames) {
                // A sheet header matches when it is equal after trimming, ignoring case, so
                // "\t\tfirst " serves column "first"; if several keys match, the first one wins.
                string? columnWithWhitespace = customColumns.Keys.Where(x => x.Trim().Equals(columnName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (columnWithWhitespace == null)
                    throw new BlueprintCustomColumnDoesNotExistException(blueprint.SourceWorksheetName, columnName);

                // A null cell becomes an empty string, which splits into one empty value.
                var valuesAsString = customColumns[columnWithWhitespace]?.ToString() ?? "";
                columns[columnName] = ParseValues(valuesAsString);
            }
            
            // Keys and value lists are both sorted with the same default comparer, so tuple
            // position i belongs to the i-th name here.
            var columnNamesSortedAscending = columns.Keys.OrderBy(x => x).ToArray();
            var crossProductSortedAscending = _getAllCrossProductTuples.GetAllCrossProductTuples(
                columns.OrderBy(pair => pair.Key).Select(pair => pair.Value)
            );

            foreach (var tuple in crossProductSortedAscending) {
                var blueprintInstanceParameters = new Dictionary<string, string>();

                tuple.ForEach((value, index) => {
                    blueprintInstanceParameters[columnNamesSortedAscending[index]] = value;
                });

                yield return blueprintInstanceParameters;
            }
        }

        private IEnumerable<string> ParseValues(string valuesAsString) {
            // Values must be separated by a single hash but hashes themselves can be escaped by a preceding !,
            // therefore we need to go through the string, find unescaped hashes and split on them
            return Regex.Split(valuesAsString, _unescapedHashSplitPattern).Select(UnescapeHashesInValueIfNeeded);
        }

        private string UnescapeHashesInValueIfNeeded(string value) => value.Replace("!#", "#");

        private readonly IGetAllCrossProductTuples _getAllCrossProductTuples;
        private static readonly string _unescapedHashSplitPattern = @"(?<!!)#"; // find hashes not preceded by a !
    }
}
