/*
 * Hands out one IInquiryCache per generated entity type and creates it on first request. The table
 * name is derived from the inquiry options and filter, and from that name a custom type is
 * generated. The type is looked up among existing caches under a conditional lock, and only when
 * no cache is found is the factory called with the EDM model. Created caches stay in a bag for the
 * service's lifetime.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Inquiry.Caching
{
	public class GetInquiryCacheService : ManagedDisposableBase, IGetInquiryCache
	{
		readonly IAsyncConditionalLocker _asyncConditionalLocker;
		readonly IGetInquiryTableName _getInquiryTableName;
		readonly IGenerateCustomInquiryType _generateCustomInquiryType;
		readonly IRefreshCancellationManager _cancellationManager;
		readonly IGetEdmModel _getEdmModel;
		readonly Func<Microsoft.OData.Edm.IEdmModel, Type, string, IInquiryOptionSet, IInquiryCache> _inquiryCacheFactory;
		/// <summary>
		/// Entries are matched on IInquiryCache.Type, and SingleOrDefault throws if two entries
		/// share a type.
		/// </summary>
		readonly ConcurrentBag<IInquiryCache> _caches = new ConcurrentBag<IInquiryCache>();

		public GetInquiryCacheService(
			IAsyncConditionalLocker asyncConditionalLocker,
			IGetInquiryTableName getInquiryTableName,
			IGenerateCustomInquiryType generateCustomInquiryType,
			IRefreshCancellationManager cancellationManager,
			IGetEdmModel edmModelGetter,
			Func<Microsoft.OData.Edm.IEdmModel, Type, string, IInquiryOptionSet, IInquiryCache> inquiryCacheFactory
		)
		{
			_asyncConditionalLocker = asyncConditionalLocker;
			_getInquiryTableName = getInquiryTableName;
			_generateCustomInquiryType = generateCustomInquiryType;
			_cancellationManager = cancellationManager;
			_getEdmModel = edmModelGetter;
			_inquiryCacheFactory = inquiryCacheFactory;
		}

		async Task<Type> GetTypeForFilterAsync(IInquiryOptionSet options, string filter) => await _generateCustomInquiryType.GetAsync(
			options.Name,
			await _getInquiryTableName.GetTableNameAsync(options, filter),
			options.KeyFields
		);

		public async Task<IInquiryCache> GetOrAddAsync(IInquiryOptionSet options, string filter)
		{
			// When the whole inquiry is loaded and filtered locally, every filter maps to the
			// empty filter. This gives one table name, one type and one cache for all filters.
			var cacheFilter = options.ShouldLoadEntireInquiryAndFilterLocally ? string.Empty : filter;
			var entityType = await GetTypeForFilterAsync(options, cacheFilter);

			IInquiryCache cache = null;

			// The first delegate both performs the lookup and assigns cache, so when an entry
			// already exists, that entry is what gets returned. The second delegate runs only when
			// the first returns true, and it honours refresh cancellation through the token.
			await _asyncConditionalLocker.LockAndExecuteIfAsync(
				() =>
				{
					cache = _caches.SingleOrDefault(x => x.Type == entityType);

					return cache == null;
				},
				async () =>
				{
					var edmModel = await _getEdmModel.GetEdmModelAsync();
					// The factory receives cacheFilter rather than the caller's filter, so it
					// matches the type built above.
					cache = _inquiryCacheFactory(edmModel, entityType, cacheFilter, options);
					_caches.Add(cache);
				},
				_cancellationManager.Token
			);

			return cache;
		}

		/// <summary>
		/// Releases the locker.
		/// </summary>
		protected override void OnDispose()
		{
			_asyncConditionalLocker.Dispose();
		}
	}
}
