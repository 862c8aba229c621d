namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Holds the value in memory and in the connection's cache database, so it survives a restart.
	/// </summary>
	public interface IDatabaseBackedMemoryValueCache<TEntity> : IValueCache<TEntity> where TEntity : class
	{
	}
}
