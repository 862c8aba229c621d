/*
 * Clears one connection's scope cache by looking up its scope and calling ClearCacheIfNeeded;
 * through GetConnectionScopeService, a missing scope is created and bootstrapped first.
 */
namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <inheritdoc />
	public class ClearConnectionCacheService : IClearConnectionCache
	{
		private readonly IGetConnectionScope _getConnectionScope;

		/// <inheritdoc />
		public ClearConnectionCacheService(IGetConnectionScope getConnectionScope)
		{
			_getConnectionScope = getConnectionScope;
		}

		/// <inheritdoc />
		public void ResetConnectionCache(AcumaticaConnection connection)
		{
			_getConnectionScope.GetConnectionScope(connection).ClearCacheIfNeeded();
		}
	}
}
