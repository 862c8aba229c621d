/*
 * Collects a connection and a financial year in a dialog, then adds a GL budget writeback
 * worksheet to the active Excel workbook. The constructor lists the active workbook's loaded
 * connections, preselects one when it is the only one, and fills the year with the current year.
 * NewBudgetWorksheetCommand validates both inputs and asks the selected connection how many
 * financial periods that year has. Only then does it create the sheet and write the template with
 * those values as defaults.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Writeback.GLBudgetWriteback;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{
    class NewBudgetWorksheetViewModel : BasicDialogViewModel, INewBudgetWorksheetViewModel
    {
        private readonly IComponentContext _context;
        private IConnectionListViewModel _selectedConnection;
        private string _financialYear;
        public ObservableCollection<IConnectionListViewModel> Connections { get; } = new ObservableCollection<IConnectionListViewModel>();
        private ICommand _newBudgetWorksheetCommand;
        private readonly IAddWorksheetToActiveWorkbook _addWorksheetService;
        private readonly IMessageBoxService _messageBoxService;

        public ICommand NewBudgetWorksheetCommand => _newBudgetWorksheetCommand ??
                                                     (_newBudgetWorksheetCommand = new AwaitableRelayCommand(NewBudgetWorksheet));

        public override string HelpUrl => "https://support.talbevia.com/hc/articles/360020608331";
        public IConnectionListViewModel SelectedConnection { get { return _selectedConnection; } set { Set(ref _selectedConnection, value); } }
        public string FinancialYear { get { return _financialYear; } set { Set(ref _financialYear, value); } }

         public NewBudgetWorksheetViewModel(IComponentContext context, IAddWorksheetToActiveWorkbook addWorksheetService, IMessageBoxService messageBoxService)
        {
            _context = context;
            _addWorksheetService = addWorksheetService;
            _messageBoxService = messageBoxService;

            // If there is no Excel application or no active workbook, the list stays empty, and
            // the command will then warn that no connection is selected.
            if (Common.ExcelApplication?.ActiveWorkbook != null)
            {
                foreach (AcumaticaConnection connection in Common.GetLoadedConnections(Common.ExcelApplication.ActiveWorkbook))
                {
                    IConnectionListViewModel vm = _context.Resolve<IConnectionListViewModel>();
                    vm.Connection = connection;
                    Connections.Add(vm);
                }

                // With two or more connections the user must choose one. With exactly one, it is
                // preselected so the command can run straight away.
                if (Connections.Count == 1)
                {
                    SelectedConnection = Connections[0];
                }
            }

            FinancialYear = System.DateTime.Today.Year.ToString();
        }

        private async Task NewBudgetWorksheet()
        {
            if (_selectedConnection == null)
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.Connection, Resources.PleaseSelectConnection);
                return;
            }

            // An empty field or text containing letters fails the parse and shows a warning. Any
            // integer passes here; whether the year actually exists is decided by the period count
            // below.
            if (!int.TryParse(_financialYear, out int financialYear))
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.FinancialYear, Resources.PleaseEnterFinancialYear);
                return;
            }

            AcumaticaConnection connection = _selectedConnection.Connection;

            // The period helper is resolved in the selected connection's scope, so the count comes
            // from that connection's data.
            int periodCount = await Common.Container.Resolve<IConnectionScopeResolver>().Resolve<IFinancialPeriodHelper>(connection)
                                            .GetPeriodCount(financialYear);

            // A count of zero covers both a year that does not exist and a year with no periods,
            // so one warning serves both cases and no worksheet is added.
            if (periodCount == 0)
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.FinancialYear,
                    string.Format(Resources.FinancialYearDoesNotExistOrHasNoPeriodDefined, _financialYear));

                return;
            }

            // The worksheet is added first, and the template is then written into it. Its defaults
            // come from the validated inputs and the period count above.
            var template = new GLBudgetWritebackTemplate(_addWorksheetService.AddNewWorksheetToActiveWorkbook(Resources.GLBudgetWritebackTitle)) 
            { 
                DefaultConnectionName = _selectedConnection.ConnectionName,
                DefaultFinancialYear = financialYear,
                DefaultPeriodCount = periodCount             
            };

            await template.WriteTemplateAsync();

            // This line is reached only on success; every warning above returns before a dialog
            // result is set.
            DialogResult = true;
        }
    }
}
