using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// Filters are written and checked in OData v4 syntax, where dates are bare literals
    /// ("2024-01-31", "2024-01-31T10:00:00Z"); the inquiries are read over OData v2/v3, which wants
    /// them as datetime'2024-01-31T00:00:00.000'. The filter is parsed against the endpoint's
    /// entity set, and each date constant found is rewritten, keeping its clock time; quoted text
    /// is left alone.
    /// </summary>
    public class OData2CompliantDateLiteralService : IEnsureOData2CompliantDateLiterals
    {
        private readonly IGetEdmModel _getEdmModel;

        public OData2CompliantDateLiteralService(IGetEdmModel getEdmModel)
        {
            _getEdmModel = getEdmModel;
        }

        public async Task<string> ConvertAsync(string odataEndpoint, string filterClause)
        {
            if (string.IsNullOrWhiteSpace(filterClause))
                return filterClause;

            var model = await _getEdmModel.GetEdmModelAsync();
            var filter = new ODataUriParser(model, new Uri($"{odataEndpoint}?$filter={Uri.EscapeDataString(filterClause)}", UriKind.Relative)).ParseFilter();

            var dateLiterals = new Dictionary<string, DateTime>(StringComparer.Ordinal);
            CollectDateLiterals(filter.Expression, dateLiterals);
            if (dateLiterals.Count == 0)
                return filterClause;

            return ReplaceOutsideQuotes(filterClause, dateLiterals);
        }

        private static void CollectDateLiterals(QueryNode node, IDictionary<string, DateTime> dateLiterals)
        {
            switch (node)
            {
                case ConstantNode constant when constant.Value is DateTimeOffset dateTimeOffset:
                    dateLiterals[constant.LiteralText] = dateTimeOffset.DateTime;
                    break;
                case ConstantNode constant when constant.Value is Date date:
                    dateLiterals[constant.LiteralText] = new DateTime(date.Year, date.Month, date.Day);
                    break;
                case BinaryOperatorNode binary:
                    CollectDateLiterals(binary.Left, dateLiterals);
                    CollectDateLiterals(binary.Right, dateLiterals);
                    break;
                case UnaryOperatorNode unary:
                    CollectDateLiterals(unary.Operand, dateLiterals);
                    break;
                case ConvertNode convert:
                    CollectDateLiterals(convert.Source, dateLiterals);
                    break;
                case SingleValueFunctionCallNode functionCall:
                    foreach (var parameter in functionCall.Parameters)
                        CollectDateLiterals(parameter, dateLiterals);
                    break;
                case InNode inNode:
                    CollectDateLiterals(inNode.Left, dateLiterals);
                    CollectDateLiterals(inNode.Right, dateLiterals);
                    break;
            }
        }

        /// <summary>
        /// Replaces whole literals only: a literal that is part of a longer token is kept.
        /// </summary>
        private static string ReplaceOutsideQuotes(string filterClause, IDictionary<string, DateTime> dateLiterals)
        {
            // Longer literals first, so "2024-01-31T10:00:00Z" is not cut at its date part.
            var literals = dateLiterals.Keys.OrderByDescending(literal => literal.Length).ToList();
            var result = new StringBuilder();
            var isInQuotes = false;

            for (var i = 0; i < filterClause.Length;)
            {
                var c = filterClause[i];
                if (c == '\'')
                {
                    isInQuotes = !isInQuotes;
                }
                else if (!isInQuotes && (i == 0 || !IsTokenChar(filterClause[i - 1])))
                {
                    var literal = literals.FirstOrDefault(l => string.CompareOrdinal(filterClause, i, l, 0, l.Length) == 0
                        && (i + l.Length == filterClause.Length || !IsTokenChar(filterClause[i + l.Length])));
                    if (literal != null)
                    {
                        result.Append("datetime'").Append(dateLiterals[literal].ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture)).Append('\'');
                        i += literal.Length;
                        continue;
                    }
                }

                result.Append(c);
                i++;
            }

            return result.ToString();
        }

        private static bool IsTokenChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == ':' || c == '.' || c == '+';
    }
}
