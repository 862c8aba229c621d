/*
 * Tries to translate a glob expression on an inquiry column, returning a success flag and the
 * translated text.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.OData
{
    public interface IODataGlobToStringPredicateParser
    {
        Task<(bool wasConverted, string translatedExpression)> TryParseAsync(string inquiryName, string columnName, string expression);
    }
}
