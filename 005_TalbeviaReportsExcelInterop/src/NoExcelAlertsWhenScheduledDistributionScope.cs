/*
 * Opens an inner alerts scope only when the scheduled-distribution settings say alerts should not
 * be displayed. The inner scope is created in the constructor, so its effect starts at
 * construction; disposing this object disposes the inner scope.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop
{
	public class NoExcelAlertsWhenScheduledDistributionScope : ManagedAsyncDisposableBase, INoExcelAlertsWhenScheduledDistributionScope
	{
		/// <summary>
		/// Null when alerts are to be displayed, and disposal then does nothing.
		/// </summary>
		private readonly INoExcelAlertsScope _innerScope;

		public NoExcelAlertsWhenScheduledDistributionScope(
			IScheduledDistributionSettings scheduledDistributionSettings,
			Func<INoExcelAlertsScope> noExcelAlertsScopeFactory)
		{
			if (scheduledDistributionSettings.ShouldDisplayAlerts)
			{
				return;
			}

			_innerScope = noExcelAlertsScopeFactory();
		}

		protected override async Task OnDisposeAsync()
		{
			if (_innerScope == null)
			{
				return;
			}

			await _innerScope.DisposeAsync();
		}
	}
}
