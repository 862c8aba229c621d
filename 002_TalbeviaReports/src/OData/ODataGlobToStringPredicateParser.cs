using System;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// Turns a glob on a text column, where "*" stands for any run of characters, into an OData
    /// predicate: "40*" into startswith, "*00" into endswith, "*10*" into contains, "4*0" into
    /// startswith and endswith, and "*" alone into "not null". Globs with "?" or with more stars
    /// inside, expressions without a star and columns that are not text are not converted.
    /// </summary>
    public class ODataGlobToStringPredicateParser : IODataGlobToStringPredicateParser
    {
        private const char AnyRunChar = '*';

        private readonly IEntityPropsOperations _entityPropsOperations;

        public ODataGlobToStringPredicateParser(IEntityPropsOperations entityPropsOperations)
        {
            _entityPropsOperations = entityPropsOperations;
        }

        public async Task<(bool wasConverted, string translatedExpression)> TryParseAsync(string inquiryName, string columnName, string expression)
        {
            if (string.IsNullOrEmpty(expression) || expression.IndexOf(AnyRunChar) < 0 || expression.IndexOf('?') >= 0)
                return (false, null);

            var columnType = await _entityPropsOperations.GetPropertyTypeDefinitionAsync(inquiryName, columnName);
            if (!(columnType is IEdmPrimitiveType primitiveType) || primitiveType.PrimitiveKind != EdmPrimitiveTypeKind.String)
                return (false, null);

            if (expression.Trim(AnyRunChar).Length == 0)
                return (true, $"{columnName} ne null");

            var startsWithStar = expression[0] == AnyRunChar;
            var endsWithStar = expression[expression.Length - 1] == AnyRunChar;
            var inner = expression.Substring(startsWithStar ? 1 : 0, expression.Length - (startsWithStar ? 1 : 0) - (endsWithStar ? 1 : 0));
            var innerStarIndex = inner.IndexOf(AnyRunChar);

            if (innerStarIndex < 0)
            {
                if (startsWithStar && endsWithStar)
                    return (true, $"contains({columnName},{Quote(inner)})");

                return (true, startsWithStar ? $"endswith({columnName},{Quote(inner)})" : $"startswith({columnName},{Quote(inner)})");
            }

            if (startsWithStar || endsWithStar || inner.IndexOf(AnyRunChar, innerStarIndex + 1) >= 0)
                return (false, null);

            var prefix = inner.Substring(0, innerStarIndex);
            var suffix = inner.Substring(innerStarIndex + 1);

            return (true, $"(startswith({columnName},{Quote(prefix)}) and endswith({columnName},{Quote(suffix)}))");
        }

        private static string Quote(string value) => "'" + value.Replace("'", "''") + "'";
    }
}
