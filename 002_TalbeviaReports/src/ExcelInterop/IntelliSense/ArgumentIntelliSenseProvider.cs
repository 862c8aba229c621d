/*
 * Ranks the candidate values for the function argument being edited by how close they are to what
 * the user has typed so far. It reads the raw and sanitized argument text from the argument
 * context and asks the factory for a value source that fits the current function and argument.
 * Each candidate is then scored case-insensitively by the similarity service and sorted with the
 * best first.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    using System.Collections.Generic;
    using System.Linq;
    using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
    using Talbevia.Reports.Util;
    using Talbevia.Reports.Util.StringSimilarity;

    public class ArgumentIntelliSenseProvider : IArgumentIntelliSenseProvider
    {
        private readonly IArgumentContext _argumentContext;
        private readonly IGetPotentialArgumentValuesFactory _getPotentialArgumentValuesFactory;
        private readonly IGetStringSimilarity _getStringSimilarity;

        public ArgumentIntelliSenseProvider(
            IArgumentContext argumentContext,
            IGetPotentialArgumentValuesFactory getPotentialArgumentValuesFactory, 
            IGetStringSimilarity getStringSimilarity)
        {
            _argumentContext = argumentContext;
            _getPotentialArgumentValuesFactory = getPotentialArgumentValuesFactory;
            _getStringSimilarity = getStringSimilarity;
        }

        public IEnumerable<IPotentialArgumentValue> FindBestMatches()
        {
            // The raw text keeps leading whitespace and quotes for the format check; the sanitized
            // text is what gets compared.
            var rawArgumentValuePrefix = _argumentContext.CurrentRawArgumentValue;
            var sanitizedArgumentValuePrefix = _argumentContext.CurrentArgumentValue;

            // user clearly did not type anything directly relating to parameterValue
            if (rawArgumentValuePrefix is null || sanitizedArgumentValuePrefix is null || 
                !string.IsNullOrWhiteSpace(rawArgumentValuePrefix)
                && !rawArgumentValuePrefix.TrimStart().StartsWith("\""))
            {
                return Enumerable.Empty<IPotentialArgumentValue>();
            }

            // If the source returns null (for instance while it is still loading), the
            // null-conditional makes the whole result null rather than empty. Sorting is deferred
            // until the caller enumerates.
            return _getPotentialArgumentValuesFactory.Create().GetAllPossibleValues()
                ?.Select(value => new
                {
                    Value = value,
                    Similarity = _getStringSimilarity.GetSimilarity(value.Value.ToLower(), sanitizedArgumentValuePrefix.ToLower())
                })
                .OrderByDescending(value => value.Similarity)
                .Select(pair => pair.Value);
        }
    }
}
