using System.Collections.Generic;
using System.Linq;
using Autofac;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    // This cannot inherit from ManagedDisposableBase, because the connection contexts have to get disposed
    // whenever the user's input is modifies, so the cache values getters always have up-to-date connection context.
    public class GetPotentialAccounts : IGetPotentialAccounts
    {
        private readonly IGetPotentialArgumentValuesFromGenericCache<Account> _genericValueGetter;

        /// <summary>
        /// Account codes are fully trimmed and blank descriptions become null, so the tooltip shows
        /// just the code for accounts without a description.
        /// </summary>
        public GetPotentialAccounts(
            GetPotentialArgumentValuesFromGenericCache<Account>.Factory genericValueGetterFactory)
        {
           _genericValueGetter = genericValueGetterFactory(account =>
                    new PotentialArgumentValue(account.AccountCD.Trim(), account.Description.TrimAndNullifyIfEmpty()));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _genericValueGetter.GetAllPossibleValues();
    }
}
