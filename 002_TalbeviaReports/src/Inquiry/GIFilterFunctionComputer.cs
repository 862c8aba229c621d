using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.OData;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// Builds the OData filter of GIFILTER: the criteria of one column are joined with "or", the
    /// columns with "and". A criterion is a value, optionally after one of the operators =, &lt;&gt;,
    /// &gt;, &gt;=, &lt; and &lt;= (no operator means =); on text columns a value with "*" is a glob.
    /// Values are written as literals of the column's type, numbers from cells also as dates.
    /// </summary>
    public class GIFilterFunctionComputer : IGIFilterFunctionComputer
    {
        private static readonly (string criteriaOperator, string odataOperator)[] _operators =
        {
            ("<>", "ne"),
            (">=", "ge"),
            ("<=", "le"),
            ("=", "eq"),
            (">", "gt"),
            ("<", "lt"),
        };

        private readonly IEntityPropsOperations _entityPropsOperations;
        private readonly IODataGlobToStringPredicateParser _globParser;

        public GIFilterFunctionComputer(IEntityPropsOperations entityPropsOperations, IODataGlobToStringPredicateParser globParser)
        {
            _entityPropsOperations = entityPropsOperations;
            _globParser = globParser;
        }

        public async Task<string> ComputeAsync(string inquiryName, IEnumerable<IGIFilterColumnRestriction> filtersAndCriteria)
        {
            var columnFilters = new List<string>();
            foreach (var restriction in filtersAndCriteria)
            {
                var columnName = await _entityPropsOperations.GetProperCasePropertyNameAsync(inquiryName, restriction.ColumnName);
                var columnType = await _entityPropsOperations.GetPropertyTypeDefinitionAsync(inquiryName, columnName);

                var predicates = new List<string>();
                foreach (var criterion in restriction.Criteria)
                    predicates.Add(await GetPredicateAsync(inquiryName, columnName, columnType, criterion));

                columnFilters.Add(predicates.Count == 1 ? predicates[0] : "(" + string.Join(" or ", predicates) + ")");
            }

            return string.Join(" and ", columnFilters);
        }

        private async Task<string> GetPredicateAsync(string inquiryName, string columnName, IEdmType columnType, string criterion)
        {
            var (criteriaOperator, odataOperator) = _operators.FirstOrDefault(o => criterion.StartsWith(o.criteriaOperator, StringComparison.Ordinal));
            var value = criteriaOperator == null ? criterion : criterion.Substring(criteriaOperator.Length);
            if (value.Length > 0 && "<>=!".IndexOf(value[0]) >= 0)
                throw new ArgumentException(Resources.FunctionGIFilterErrorUnsupportedCriteriaOperator + ": " + criterion);

            if (odataOperator == null || odataOperator == "eq" || odataOperator == "ne")
            {
                var (wasConverted, globPredicate) = await _globParser.TryParseAsync(inquiryName, columnName, value);
                if (wasConverted)
                    return odataOperator == "ne" ? $"not ({globPredicate})" : globPredicate;
            }

            return $"{columnName} {odataOperator ?? "eq"} {ToLiteral(columnType, value)}";
        }

        private static string ToLiteral(IEdmType columnType, string value)
        {
            var kind = columnType is IEdmPrimitiveType primitiveType ? primitiveType.PrimitiveKind : EdmPrimitiveTypeKind.String;
            switch (kind)
            {
                case EdmPrimitiveTypeKind.Boolean:
                    return bool.Parse(value.Trim()) ? "true" : "false";
                case EdmPrimitiveTypeKind.Byte:
                case EdmPrimitiveTypeKind.SByte:
                case EdmPrimitiveTypeKind.Int16:
                case EdmPrimitiveTypeKind.Int32:
                case EdmPrimitiveTypeKind.Int64:
                case EdmPrimitiveTypeKind.Decimal:
                case EdmPrimitiveTypeKind.Double:
                case EdmPrimitiveTypeKind.Single:
                    return decimal.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case EdmPrimitiveTypeKind.Date:
                    return ToDateTime(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case EdmPrimitiveTypeKind.DateTimeOffset:
                    return ToDateTime(value).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                case EdmPrimitiveTypeKind.Guid:
                    return Guid.Parse(value.Trim()).ToString();
                default:
                    return "'" + value.Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// A date from a cell arrives as its serial number.
        /// </summary>
        private static DateTime ToDateTime(string value)
        {
            if (double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var serial))
                return DateTime.FromOADate(serial);

            return DateTime.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }
    }
}
