namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Holds the value in memory only, so it is lost when the instance goes.
	/// </summary>
	public interface IMemoryValueCache<TEntity> : IValueCache<TEntity> where TEntity : class
	{
	}
}
