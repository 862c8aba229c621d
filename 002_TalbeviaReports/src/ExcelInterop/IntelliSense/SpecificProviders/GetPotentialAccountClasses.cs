/*
 * Supplies account-class suggestions from the generic cache-backed getter. Each cached class
 * becomes its code with surrounding whitespace trimmed, plus its description passed through
 * TrimAndNullifyIfEmpty.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    using System.Collections.Generic;
    using Talbevia.Reports.Data;
    using Talbevia.Reports.Util;
    using Talbevia.Reports.Core.Util;

    public class GetPotentialAccountClasses : IGetPotentialAccountClasses
    {
        private readonly IGetPotentialArgumentValuesFromGenericCache<AccountClass> _genericValueGetter;

        public GetPotentialAccountClasses(GetPotentialArgumentValuesFromGenericCache<AccountClass>.Factory genericValueGetterFactory)
        {
            // The mapping is handed over once here. It is applied to the cached items only when
            // the getter's loader runs and its result is enumerated.
            _genericValueGetter = genericValueGetterFactory.Invoke(accountClass => 
                new PotentialArgumentValue(accountClass.AccountClassCD.Trim(), accountClass.Description.TrimAndNullifyIfEmpty()));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues() => _genericValueGetter.GetAllPossibleValues();
    }
}
