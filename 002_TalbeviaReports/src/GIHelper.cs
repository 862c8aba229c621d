using System;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Inquiry.Caching;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports
{
    /// <summary>
    /// Reads one value of a generic inquiry of the connection for the GI worksheet functions: the
    /// selected column of the row with the given key values, or, without keys, of the first row
    /// the filter selects. The rows come from the inquiry's cache, under the workbook's options
    /// for the inquiry.
    /// </summary>
    public class GIHelper
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IGetInquiryOption _getInquiryOption;
        private readonly IGetInquiryCache _getInquiryCache;
        private readonly IEntityPropsOperations _entityPropsOperations;
        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly IHasUserDefinedInquiryFilterAsyncLocalContext _hasUserDefinedInquiryFilter;

        public GIHelper(IAcumaticaConnection connection,
            IGetInquiryOption getInquiryOption,
            IGetInquiryCache getInquiryCache,
            IEntityPropsOperations entityPropsOperations,
            IIsArgumentMissing isArgumentMissing,
            IHasUserDefinedInquiryFilterAsyncLocalContext hasUserDefinedInquiryFilter)
        {
            _connection = connection;
            _getInquiryOption = getInquiryOption;
            _getInquiryCache = getInquiryCache;
            _entityPropsOperations = entityPropsOperations;
            _isArgumentMissing = isArgumentMissing;
            _hasUserDefinedInquiryFilter = hasUserDefinedInquiryFilter;
        }

        public async Task<object> GetValueAsync(string workbookName, string giName, string select, string filter, object[] keys)
        {
            if (_isArgumentMissing.IsMissing(select))
                throw new ArgumentException(Resources.YouMustSpecifyTheColumnValueToBeReturnedFromTheGI);

            var keyValues = (keys ?? Array.Empty<object>()).Where(key => !_isArgumentMissing.IsMissing(key)).ToArray();
            if (keyValues.Length == 0 && string.IsNullOrWhiteSpace(filter))
                throw new ArgumentException(Resources.YouMustSpecifyAFilterForThisGI);

            var options = await _getInquiryOption.GetOrAddAsync(_connection, workbookName, giName);
            var columnName = await _entityPropsOperations.GetProperCasePropertyNameAsync(options.Name, select);

            // Set before the cache is read, so a server's answer to the filter is judged knowing
            // that the user wrote it.
            _hasUserDefinedInquiryFilter.HasUserDefinedFilter = !string.IsNullOrWhiteSpace(filter);
            var cache = await _getInquiryCache.GetOrAddAsync(options, filter);

            object row;
            if (keyValues.Length > 0)
            {
                row = await cache.GetByKeysAsync(filter, keyValues)
                    ?? throw new ArgumentException(string.Format(Resources.RowWithTheSpecifiedKeysNotFound, options.Name, string.Join(", ", keyValues)));
            }
            else
            {
                row = (await cache.GetAsync(filter)).FirstOrDefault()
                    ?? throw new ArgumentException(Resources.FunctionGINoResults);
            }

            return row.GetType().GetProperty(columnName).GetValue(row);
        }
    }
}
