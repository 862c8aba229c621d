using System;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Cache
{
	public class OnlineConnectionExpirableValueCache<TEntity> : IOnlineConnectionExpirableValueCache<TEntity>
		where TEntity : class
	{
		private readonly IAcumaticaConnection _connection;
		private readonly ICurrentMomentService _currentMomentService;
		private readonly IValueCache<TEntity> _innerCache;
		private readonly TimeSpan _expiration;
		private readonly object _lockObject = new object();
		private DateTime? _storedUtc;

		public OnlineConnectionExpirableValueCache(IAcumaticaConnection connection, ICurrentMomentService currentMomentService,
			IValueCache<TEntity> innerCache, TimeSpan expiration)
		{
			_connection = connection;
			_currentMomentService = currentMomentService;
			_innerCache = innerCache;
			_expiration = expiration;
		}

		public void Store(TEntity value)
		{
			lock (_lockObject)
			{
				_innerCache.Store(value);
				_storedUtc = value == null ? (DateTime?)null : _currentMomentService.GetUtcNow();
			}
		}

		/// <summary>
		/// Online, a value this instance has not stored itself (such as one kept in the database by
		/// an earlier session) counts as expired too, so it is fetched once more before it is used.
		/// </summary>
		public TEntity TryGet()
		{
			lock (_lockObject)
			{
				if (_connection.Status == ConnectionStatus.Connected
					&& (!_storedUtc.HasValue || _currentMomentService.GetUtcNow() - _storedUtc.Value >= _expiration))
					return null;

				return _innerCache.TryGet();
			}
		}

		public delegate IOnlineConnectionExpirableValueCache<TEntity> Factory(IValueCache<TEntity> innerCache, TimeSpan expiration);
	}
}
