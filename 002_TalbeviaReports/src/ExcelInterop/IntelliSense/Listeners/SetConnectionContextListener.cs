/*
 * Watches argument name and value pairs. When the edited argument is the one named by the resource
 * FunctionArgumentConnection, it looks up a connection by that value within the active workbook
 * and stores the result in Connection.
 */
using ExcelDna.IntelliSense;
using System;
using System.Reactive.Linq;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class SetConnectionContextListener : ManagedDisposableBase, IConnectionContext
    {
        private readonly IGetActiveWorkbookName _getActiveWorkbookName;
        private readonly IFindConnection _findConnection;
        private readonly IDisposable _subscription;

        public SetConnectionContextListener(
            IGetActiveWorkbookName getActiveWorkbookName,
            IFindConnection findConnection,
            IArgumentContext argumentContext)
        {
            _getActiveWorkbookName = getActiveWorkbookName;
            _findConnection = findConnection;
            _subscription = argumentContext.ArgumentName
                .CombineLatest(argumentContext.ArgumentValue, (name, value) => (name, value))
                .Where(pair => pair.name == Properties.Resources.FunctionArgumentConnection)
                .Select(pair => pair.value)
                .Subscribe(value =>
                {
                    // A null value skips the lookup, so Connection keeps whatever it held before.
                    if (value == null) return;
                    // The active workbook name is read on each emission, so the lookup uses
                    // whichever workbook is active at the moment of the edit.
                    Connection = _findConnection.FindByName(_getActiveWorkbookName.ActiveWorkbookName, value);
                });
        }

        /// <summary>
        /// Null until the first lookup runs.
        /// </summary>
        public AcumaticaConnection Connection { get; private set; }

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
