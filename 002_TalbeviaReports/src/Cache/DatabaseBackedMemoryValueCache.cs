/*
 * Layers a memory cache over a database copy given as two delegates. Reads try memory first; on a
 * miss they load from the database and keep any non-null result in memory. Stores write to both.
 * One lock covers each read and each store, so the two do not interleave.
 */
using System;

namespace Talbevia.Reports.Cache
{
	public class DatabaseBackedMemoryValueCache<TEntity> : IDatabaseBackedMemoryValueCache<TEntity>
		where TEntity : class
	{
		private readonly IMemoryValueCache<TEntity> _memoryValueCache;
		private readonly Action<TEntity> _storeToDatabase;
		private readonly Func<TEntity> _tryGetFromDatabase;
		private object _lockObject = new object();

		public DatabaseBackedMemoryValueCache(IMemoryValueCache<TEntity> memoryValueCache, Action<TEntity> storeToDatabase,
			Func<TEntity> tryGetFromDatabase)
		{
			_memoryValueCache = memoryValueCache;
			_storeToDatabase = storeToDatabase;
			_tryGetFromDatabase = tryGetFromDatabase;
		}

		public TEntity TryGet()
		{
			lock (_lockObject)
			{
				var value = _memoryValueCache.TryGet();
				if (value != null)
					return value;

				value = _tryGetFromDatabase();

				if (value != null)
					_memoryValueCache.Store(value);

				return value;
			}
		}

		public void Store(TEntity value)
		{
			lock (_lockObject)
			{
				_memoryValueCache.Store(value);
				// Memory is written first; a null value clears memory and is still handed to the
				// database delegate.
				_storeToDatabase(value);
			}
		}

		public delegate IDatabaseBackedMemoryValueCache<TEntity> Factory(Action<TEntity> storeToDatabase, Func<TEntity> tryGetFromDatabase);
	}
}
