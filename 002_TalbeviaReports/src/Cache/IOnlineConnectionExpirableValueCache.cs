namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Wraps another value cache so that, while the connection is online, a value stored longer ago
	/// than the expiration counts as absent and is fetched again; offline, the last value is served.
	/// </summary>
	public interface IOnlineConnectionExpirableValueCache<TEntity> : IValueCache<TEntity> where TEntity : class
	{
	}
}
