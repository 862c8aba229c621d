/*
 * Holds the rows of one generic inquiry in memory and answers filtered and by-key lookups. On
 * first use, Warmup brings the local SQLite cache table up to date: a full or smart refresh when
 * connected, or only a check that the table exists when offline. It then loads every row into a
 * dictionary keyed by the configured key fields or by row number. GetAsync applies an OData filter
 * to those rows, and GetByKeysAsync looks one row up by its keys. A refresh error is kept and
 * rethrown on every later call, so this instance never retries a failed warm-up.
 */
using Community.OData.Linq;
using Microsoft.OData.Edm;
using SQLite;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.OData;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Inquiry.Caching
{
    public class InquiryCache : ManagedDisposableBase, IInquiryCache
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IDataProvider _dataProvider;
        private readonly IRefreshCancellationManager _cancellationManager;
        private readonly IEdmModel _model;
        private readonly IEnsureOData2CompliantDateLiterals _ensureOdata2CompliantDateLiterals;
        private readonly ICoerceInquiryCacheKeys _coerceInquiryCacheKeys;
        private readonly IAsyncConditionalLocker _ensureOnlyOneWarmsUp;
        private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
        private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
        private readonly IInquiryOptionSet _options;

        /// <summary>
        /// Filled once, in the order of the configured key fields; the cached key arrays, the
        /// duplicate-key message and GetByKeysAsync all rely on that order.
        /// </summary>
        private readonly List<PropertyInfo> _keyProperties = new List<PropertyInfo>();
        private bool _areKeyPropertiesInitialized;
        private bool _cacheWarm;
        private Exception _cacheError;
        /// <summary>
        /// One entry per row, keyed by an array of its key values, or by its 1-based row number
        /// when no key fields are set.
        /// </summary>
        private readonly Dictionary<object[], object> _cache = new Dictionary<object[], object>(ObjectArrayEqualityComparer.Instance);

        public InquiryCache(IAcumaticaConnection connection, IDataProvider dataProvider,
            IRefreshCancellationManager cancellationManager, IEdmModel edmModel, IEnsureOData2CompliantDateLiterals ensureOdata2CompliantDateLiterals,
            ICoerceInquiryCacheKeys coerceGICacheKeys, IAsyncConditionalLocker ensureOnlyOneWarmsUp,
            ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider, Type giType,
            string cacheFilter, IInquiryOptionSet options)
        {
            _connection = connection;
            _dataProvider = dataProvider;
            _cancellationManager = cancellationManager;
            _model = edmModel;
            _ensureOdata2CompliantDateLiterals = ensureOdata2CompliantDateLiterals;
            _coerceInquiryCacheKeys = coerceGICacheKeys;
            _ensureOnlyOneWarmsUp = ensureOnlyOneWarmsUp;
            _cacheDatabaseUpdater = cacheDatabaseUpdater;
            _connectionDatabaseProvider = connectionDatabaseProvider;
            _options = options;
            Type = giType;
            CacheFilter = cacheFilter;
        }

        public Type Type { get; }

        public string CacheFilter { get; }

        private async Task Warmup()
        {
            // Checked again inside the lock, because a caller waiting there may find that another
            // caller's warm-up has just failed.
            if (_cacheError != null)
                throw _cacheError;

            // Runs the load only while the cache is not warm and passes the refresh cancellation
            // token; after one success, later calls reuse the loaded rows.
            await _ensureOnlyOneWarmsUp.LockAndExecuteIfAsync(() => !_cacheWarm, async () =>
            {
                if (_cacheError != null)
                    throw _cacheError;

                await UpdateCacheDatabaseIfNeeded();

                var tableMap = new TableMapping(Type);
                var rowNumber = 0;
                using (var db = _connectionDatabaseProvider.Create())
                {
                    foreach (var row in db.Query(tableMap, $"SELECT * FROM [{tableMap.TableName}]"))
                    {
                        InitKeyPropertiesIfNeeded(row);

                        // Without key fields, each row gets a running number as its single-element
                        // key, so the third row read gets [3].
                        var key = _keyProperties.IsEmpty() ? (++rowNumber).AsSingleElementSequence().Cast<object>().ToArray() : _keyProperties.Select(p => p.GetValue(row)).ToArray();
                        _cache.Add(key, row);
                    }
                    // Initialises key properties from Type when the table had no rows, so
                    // GetByKeysAsync still knows the key fields.
                    InitKeyPropertiesIfNeeded(null);
                    _cacheWarm = true;
                }
            }, _cancellationManager.Token);
        }

        private async Task UpdateCacheDatabaseIfNeeded()
        {
            // Only a connected session refreshes the table; offline, the rows already stored are
            // used, provided the table exists.
            if (_connection.Status == ConnectionStatus.Connected)
            {
                // The cache filter goes through this inquiry's date-literal conversion before any
                // refresh uses it.
                var convertedFilter = await _ensureOdata2CompliantDateLiterals.ConvertAsync(_options.Name, CacheFilter);

                try
                {
                    switch (_options.RefreshMode)
                    {
                        case InquiryRefreshMode.FullRefresh:
                            await _cacheDatabaseUpdater.UpdateCacheFull(Type, convertedFilter, true);
                            break;
                        case InquiryRefreshMode.SmartRefresh:
                            await UpdateCacheWithSmartRefresh(convertedFilter);
                            break;
                        default:
                            break;
                    }
                }
                catch (DuplicateKeyInCacheTableException dupKeyEx)
                {
                    var violatingRow = dupKeyEx.ViolatingRow;
                    // Key properties may not be set yet on a first warm-up, and the message below
                    // needs them to read the row's key values.
                    InitKeyPropertiesIfNeeded(violatingRow);
                    // Pairs each key field name with its value in the violating row, so fields
                    // OrderType and OrderNbr give 'OrderType': 'SO', 'OrderNbr': '001', joined by
                    // a comma and wrapped in brackets.
                    _cacheError = new TalbeviaException(string.Format(Resources.InquiryP0KeysMisconfiguredDuplicateKeyP1,
                        _options.Name,
                        _options.KeyFields.Zip(_keyProperties, (propertyName, reflectionProperty) => (propertyName, reflectionProperty.GetValue(violatingRow))).Select(pair => $"'{pair.propertyName}': '{pair.Item2}'").JoinBy(", ").WrapInBrackets()), dupKeyEx);
                    throw _cacheError;
                }
                catch (Exception ex)
                {
                    // Any other refresh failure is stored unchanged, so later calls rethrow the
                    // same exception.
                    _cacheError = ex;
                    throw;
                }
            }
            else
            {
                using (var db = _connectionDatabaseProvider.Create())
                {
                    if (!db.TableExists(Type))
                        throw new OfflineCacheUnavailableException(_options.Name);
                }
            }
        }

        private async Task UpdateCacheWithSmartRefresh(string filter)
        {
            // The smart refresh field must be a property of the generated type, and its CLR type
            // picks the update method below.
            var smartRefreshProperty = Type.GetProperty(_options.SmartRefreshField);
            if (smartRefreshProperty == null)
                throw new ArgumentException("Smart Refresh Field " + _options.SmartRefreshField + " not found in GI Type " + Type.Name + ".");

            using (var db = _connectionDatabaseProvider.Create())
            {
                // Rows loaded into a missing (so new, empty) table may not repeat a key, so
                // misconfigured key fields are reported; later loads replace the rows that changed.
                var cacheIsEmpty = !db.TableExists(Type);

                // A date field drives a last-modified update, and a string field is passed to the
                // timestamp update.
                if (smartRefreshProperty.PropertyType == typeof(DateTime) || smartRefreshProperty.PropertyType == typeof(DateTime?))
                {
                    await _cacheDatabaseUpdater.UpdateCacheWithLastModifiedDateTime(Type, _options.SmartRefreshField, filter, cacheIsEmpty);
                }
                else if (smartRefreshProperty.PropertyType == typeof(string))
                {
                    await _cacheDatabaseUpdater.UpdateCacheWithTimestamp(Type, _options.SmartRefreshField, filter, cacheIsEmpty);
                }
                else
                    throw new ArgumentException("Smart Refresh field " + _options.SmartRefreshField + " has an unsupported data type: " + smartRefreshProperty.PropertyType.Name);
            }
        }

        public async Task<object[]> GetAsync(string filter)
        {
            // Validation runs before warm-up, so a malformed filter fails without loading or
            // refreshing anything.
            ValidateFilter(filter);

            await Warmup();

            // An empty filter, or one equal to the cache filter ignoring case, returns every
            // cached row without filtering.
            if (string.IsNullOrWhiteSpace(filter) || string.Equals(CacheFilter, filter, StringComparison.OrdinalIgnoreCase))
                return _cache.Values.ToArray();

            // The row type is known only at run time, so Cast, AsQueryable and the OData calls are
            // bound to it through reflection.
            var genericTypedCache = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast)).MakeGenericMethod(Type).Invoke(null, new object[] { _cache.Values });
            var queryable = typeof(Queryable).GetMethod(nameof(Queryable.AsQueryable), new Type[]{ typeof(System.Collections.IEnumerable) }).Invoke(null, new object[] { genericTypedCache });

            var filteredCache = typeof(ODataLinqExtensions).GetMethod(nameof(ODataLinqExtensions.OData)).MakeGenericMethod(Type).Invoke(null, new object[] { queryable,
                (Action<ODataSettings>)(settings =>
                {
                    // Null propagation is turned on for the filter query, and the validation limit
                    // allows filters of up to 10000 nodes.
                    settings.QuerySettings.HandleNullPropagation = Community.OData.Linq.OData.Query.HandleNullPropagationOption.True;
                    settings.ValidationSettings.MaxNodeCount = 10000;
                }), _model });

            try
            {
                return (typeof(ODataLinqExtensions).GetMethod(nameof(ODataLinqExtensions.Filter)).MakeGenericMethod(Type).Invoke(null, new object[] { filteredCache, filter, _options.Name }) as System.Collections.IEnumerable).Cast<object>().ToArray();
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps exceptions thrown inside Filter, so the inner exception is
                // surfaced as an ArgumentException with its own message.
                throw new ArgumentException(ex.InnerException.Message, ex.InnerException);
            }
        }

        public async Task<object> GetByKeysAsync(string filter, object[] keys)
        {
            ValidateFilter(filter);

            await Warmup();

            // By-key lookup needs configured key fields; the row-number keys used without them
            // cannot be requested here.
            if (_keyProperties.Count == 0)
                throw new ArgumentException(string.Format(Resources.KeysNotSet, _options.Name));

            if (keys.Length != _keyProperties.Count)
                throw new ArgumentException(string.Format(Resources.KeyValueMissing, _options.Name, string.Join(", ", _keyProperties.Select(k => k.Name).ToArray())));

            // The supplied values are converted to the key properties' types before lookup, and a
            // key with no matching row returns null.
            _cache.TryGetValue(_coerceInquiryCacheKeys.CoerceKeys(keys, _keyProperties), out object ret);
            return ret;
        }

        /// <summary>
        /// Its body runs only once. When a row is given, its runtime type is used; otherwise the
        /// generated type is used. A key field that is not a property of that type throws.
        /// </summary>
        private void InitKeyPropertiesIfNeeded(object row)
        {
            if (_areKeyPropertiesInitialized)
                return;

            if (_options.KeyFields?.Length > 0)
            {
                foreach (var key in _options.KeyFields)
                {
                    var keyProperty = (row?.GetType() ?? Type).GetProperty(key);
                    if (keyProperty != null)
                        _keyProperties.Add(keyProperty);
                    else
                        throw new ArgumentException("Key field " + key + " not found in GI Type " + Type.Name + ".");
                }
            }
            _areKeyPropertiesInitialized = true;

        }

        private void ValidateFilter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return;
            try
            {
                // The filter is URL-encoded into a relative query on the inquiry name and parsed
                // against the EDM model, so unknown fields or bad syntax fail here; any parser
                // error is rethrown as an ArgumentException.
                new Microsoft.OData.UriParser.ODataUriParser(_model, new Uri($"{_options.Name}?$filter={System.Web.HttpUtility.UrlEncode(filter)}", UriKind.Relative)).ParseFilter();
            }
            catch (Exception ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
        }
        protected override void OnDispose()
        {
            _ensureOnlyOneWarmsUp.Dispose();
        }

    }
}
