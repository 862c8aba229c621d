using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <summary>
	/// Resets connection scope by disposing of it and removing from pool.
	/// </summary>
	public class ResetConnectionScopeService : IResetConnectionScope
	{
		/// <inheritdoc />
		public Task ResetAsync(IAcumaticaConnection connection)
		{
			// Removing the scope makes the next GetConnectionScope call build a new one for this
			// identifier.
			return ConnectionScopeManager.RemoveAndDisposeScopeIfNeededAsync(connection.Identifier);
		}
	}
}
