using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Util.Hashing;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// Names the cache table of an inquiry: the inquiry's prefix and a hash of what shapes the
    /// table's rows, namely the filter, the key fields and the inquiry's columns with their types,
    /// so a changed key choice or a changed inquiry gets a table (and a generated type) of its own.
    /// </summary>
    public class GetInquiryTableNameService : IGetInquiryTableName
    {
        private readonly IGetEdmModelEntity _getEdmModelEntity;
        private readonly IGetLowCollisionHash _getLowCollisionHash;

        public GetInquiryTableNameService(IGetEdmModelEntity getEdmModelEntity, IGetLowCollisionHash getLowCollisionHash)
        {
            _getEdmModelEntity = getEdmModelEntity;
            _getLowCollisionHash = getLowCollisionHash;
        }

        /// <summary>
        /// Lower case, as inquiry names are compared ignoring case.
        /// </summary>
        public string GetTableNamePrefix(string inquiryName) => "GI_" + inquiryName.ToLowerInvariant() + "_";

        public async Task<string> GetTableNameAsync(IInquiryOptionSet inquiryOptionSet, string filter)
        {
            var entityType = await _getEdmModelEntity.FindEntityAsync(inquiryOptionSet.Name);

            var hashedValues = new List<string> { filter ?? string.Empty };
            hashedValues.AddRange(inquiryOptionSet.KeyFields ?? Enumerable.Empty<string>());
            if (entityType != null)
                hashedValues.AddRange(entityType.DeclaredProperties.Select(property => property.Name + ":" + property.Type.FullName()));

            return GetTableNamePrefix(inquiryOptionSet.Name) + _getLowCollisionHash.GetLowCollisionHash(hashedValues);
        }
    }
}
