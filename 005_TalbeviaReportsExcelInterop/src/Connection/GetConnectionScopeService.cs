/*
 * Forwards to the static ConnectionScopeManager pool, which creates and bootstraps one scope per
 * connection Identifier on first request and returns it afterwards.
 */
namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <inheritdoc />
	public class GetConnectionScopeService : IGetConnectionScope
	{
		/// <inheritdoc />
		public IConnectionScope GetConnectionScope(IAcumaticaConnection connection)
		{
			return ConnectionScopeManager.GetConnectionScope(connection);
		}
	}
}
