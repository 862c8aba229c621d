/*
 * Provides a disposable token that keeps background processing reported as disabled while it
 * lives: the constructor registers the instance and disposing unregisters it. With
 * IsBackgroundProcessingEnabledContext as the registry, overlapping scopes keep processing
 * disabled until the last one is disposed.
 */
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class DisableBackgroundOperationsScope : ManagedDisposableBase, IDisableBackgroundOperationsScope
	{
		private readonly INotifyBackgroundProcessingDisablingWanted _setBackgroundOperationsEnabled;

		/// <inheritdoc />
		public DisableBackgroundOperationsScope(INotifyBackgroundProcessingDisablingWanted setBackgroundOperationsEnabled)
		{
			_setBackgroundOperationsEnabled = setBackgroundOperationsEnabled;
			_setBackgroundOperationsEnabled.Register(this);
		}

		/// <inheritdoc />
		protected override void OnDispose()
		{
			_setBackgroundOperationsEnabled.Unregister(this);
		}
	}
}
