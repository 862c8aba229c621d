using Autofac;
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
    public class GetPotentialBranches : IGetPotentialBranches
    {
        private IGetPotentialArgumentValuesFromGenericCache<Branch> _getValuesFromCache;

        /// <summary>
        /// Branches show the trimmed code with the branch name as description, or no description
        /// when the name is blank.
        /// </summary>
        public GetPotentialBranches(GetPotentialArgumentValuesFromGenericCache<Branch>.Factory genericValueGetterFactory)
        {
            _getValuesFromCache = genericValueGetterFactory(branch =>
                new PotentialArgumentValue(branch.BranchCD.Trim(), branch.BranchName.TrimAndNullifyIfEmpty()));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _getValuesFromCache.GetAllPossibleValues();
    }
}
