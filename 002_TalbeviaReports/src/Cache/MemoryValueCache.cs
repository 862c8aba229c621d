/*
 * Keeps a single reference in memory, with a lock around every read and write; null means empty.
 */
namespace Talbevia.Reports.Cache
{
	public class MemoryValueCache<TEntity> : IMemoryValueCache<TEntity> where TEntity : class
	{
		private volatile TEntity _value = null;
		private object _lockObject = new object();

		public void Store(TEntity value)
		{
			lock (_lockObject)
				_value = value;
		}

		public TEntity TryGet()
		{
			lock (_lockObject)
				return _value;
		}
	}
}
