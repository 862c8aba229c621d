using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    // This cannot inherit from ManagedDisposableBase, because the connection contexts have to get disposed
    // whenever the user's input is modifies, so the cache values getters always have up-to-date connection context.
    public class GetPotentialLedgers : IGetPotentialLedgers
    {
        private IGetPotentialArgumentValuesFromGenericCache<Ledger> _genericValueGetter;

        /// <summary>
        /// Ledgers are offered by trimmed code only; the null description means no text in
        /// parentheses is displayed.
        /// </summary>
        public GetPotentialLedgers(GetPotentialArgumentValuesFromGenericCache<Ledger>.Factory genericValueGetterFactory)
        {
            _genericValueGetter = genericValueGetterFactory(ledger => new PotentialArgumentValue(ledger.LedgerCD.Trim(), null));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _genericValueGetter.GetAllPossibleValues();
    }
}
