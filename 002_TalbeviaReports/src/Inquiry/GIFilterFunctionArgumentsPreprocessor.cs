using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// Pairs the GIFILTER arguments: each column range, holding the column's name in its one
    /// non-empty cell, is followed by a criteria range, whose non-empty cells are the criteria.
    /// A pair of two empty ranges (trailing optional arguments) is left out.
    /// </summary>
    public class GIFilterFunctionArgumentsPreprocessor : IGIFilterFunctionArgumentsPreprocessor
    {
        private readonly IIsArgumentMissing _isArgumentMissing;

        public GIFilterFunctionArgumentsPreprocessor(IIsArgumentMissing isArgumentMissing)
        {
            _isArgumentMissing = isArgumentMissing;
        }

        public IEnumerable<IGIFilterColumnRestriction> ParseToRestrictions(IEnumerable<object[,]> columnsAndCriteria)
        {
            var ranges = columnsAndCriteria.ToList();
            if (ranges.Count % 2 != 0)
                throw new ArgumentException(Resources.FunctionGIFilterErrorParametersShouldBePaired);

            var restrictions = new List<IGIFilterColumnRestriction>();
            for (var i = 0; i < ranges.Count; i += 2)
            {
                var columnValues = GetNonEmptyValues(ranges[i]);
                var criteria = GetNonEmptyValues(ranges[i + 1]);
                if (columnValues.Count == 0 && criteria.Count == 0)
                    continue;

                if (columnValues.Count == 0)
                    throw new ArgumentException(string.Format(Resources.RangeForColumnNameMustContainOneValueButWereNone, Resources.FunctionArgumentGIFilterPropertyName));

                if (columnValues.Count > 1)
                    throw new ArgumentException(string.Format(Resources.RangeForColumnNameMustContainOneValueButWereSeveral, Resources.FunctionArgumentGIFilterPropertyName));

                var columnName = columnValues[0].Trim();
                if (criteria.Count == 0)
                    throw new ArgumentException(string.Format(Resources.RangeForColumnCriteriaMustContainAtLeastOneNonEmptyValue, columnName));

                restrictions.Add(new GIFilterColumnRestriction(columnName, criteria));
            }

            return restrictions;
        }

        private List<string> GetNonEmptyValues(object[,] range)
        {
            return (range ?? new object[0, 0]).Cast<object>()
                .Where(value => !_isArgumentMissing.IsMissing(value))
                .Select(value => Convert.ToString(value, CultureInfo.InvariantCulture))
                .ToList();
        }
    }
}
