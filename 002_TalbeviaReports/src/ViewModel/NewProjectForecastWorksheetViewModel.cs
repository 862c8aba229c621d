/*
 * Backs the dialog that adds a project forecast writeback worksheet to the active workbook. The
 * constructor lists the connections loaded in that workbook. The command checks that a connection
 * is chosen, adds a new sheet, writes the template into it with that connection as default, and
 * closes the dialog with a positive result.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Service;
using Talbevia.Reports.Writeback.ProjectForecastWriteback;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{
    class NewProjectForecastWorksheetViewModel: BasicDialogViewModel, INewProjectForecastWorksheetViewModel
    {
        private readonly IComponentContext _context;
        private IConnectionListViewModel _selectedConnection;
        private ICommand _newProjectForecastWorksheetCommand;
        private readonly IAddWorksheetToActiveWorkbook _addWorksheetService;
        private readonly IMessageBoxService _messageBoxService;

        public override string HelpUrl
        {
            get
            {
                return "https://support.vendor.example/hc/articles/360046232032";
            }
        }
        public IConnectionListViewModel SelectedConnection
        {
            get { return _selectedConnection; }
            set { Set(ref _selectedConnection, value); }
        }

        public ICommand NewProjectForecastWorksheetCommand
        {
            get { return _newProjectForecastWorksheetCommand ?? (_newProjectForecastWorksheetCommand = new AwaitableRelayCommand(NewProjectForecastWorksheetAsync)); }
        }

        public NewProjectForecastWorksheetViewModel(
            IComponentContext context,
            IAddWorksheetToActiveWorkbook addWorksheetService,
            IMessageBoxService messageBoxService)
        {
            _context = context;
            _addWorksheetService = addWorksheetService;
            _messageBoxService = messageBoxService;

            // When Common.ExcelApplication or its active workbook is null, the connection list
            // stays empty.
            if (Common.ExcelApplication?.ActiveWorkbook != null)
            {
                foreach (var connection in Common.GetLoadedConnections(Common.ExcelApplication.ActiveWorkbook))
                {
                    // Each connection gets its own list item, resolved from the container.
                    var connectionViewModel = _context.Resolve<IConnectionListViewModel>();
                    connectionViewModel.Connection = connection;
                    Connections.Add(connectionViewModel);
                }

                // A single loaded connection is preselected so the user does not need to pick it.
                if (Connections.Count == 1)
                {
                    SelectedConnection = Connections[0];
                }
            }
        }

        public ObservableCollection<IConnectionListViewModel> Connections { get; } = new ObservableCollection<IConnectionListViewModel>();

        private async Task NewProjectForecastWorksheetAsync()
        {
            // Without a selection a warning is shown and DialogResult stays null, so the dialog
            // remains open for another try.
            if (_selectedConnection == null)
            {
                _messageBoxService.ShowOrScheduleWarning(Properties.Resources.PleaseSelectConnection, Properties.Resources.Connection);
                return;
            }

            // The sheet is added before the template is written, and the template gets the
            // selected connection's name as its default.
            var template = new ProjectForecastWritebackTemplate(_addWorksheetService.AddNewWorksheetToActiveWorkbook(Properties.Resources.ProjectForecastWritebackSheet))
            {
                DefaultConnectionName = _selectedConnection.ConnectionName
            };

            await template.WriteTemplateAsync();

            // Reached only after the template is written, so an exception from WriteTemplateAsync
            // leaves the dialog open.
            DialogResult = true;
        }
    }
}
