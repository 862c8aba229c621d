using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class GetPotentialSubaccounts : IGetPotentialSubaccounts
    {
        private readonly IGetPotentialArgumentValuesFromGenericCache<Subaccount> _genericValueGetter;

        /// <summary>
        /// Each subaccount code loses only its trailing padding, while a blank description becomes
        /// null so no empty parentheses are shown.
        /// </summary>
        public GetPotentialSubaccounts(
            GetPotentialArgumentValuesFromGenericCache<Subaccount>.Factory genericValueGetterFactory)
        {
            _genericValueGetter = genericValueGetterFactory(subaccount =>
                     new PotentialArgumentValue(subaccount.SubaccountCD.TrimEnd(), subaccount.Description.TrimAndNullifyIfEmpty()));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _genericValueGetter.GetAllPossibleValues();
    }
}
