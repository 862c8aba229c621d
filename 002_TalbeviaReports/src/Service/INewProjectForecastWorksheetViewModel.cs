/*
 * Backs the new project forecast worksheet dialog with help, cancel and create commands, a
 * nullable dialog result, and a connection list with its selection.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Talbevia.Reports.Service
{
    internal interface INewProjectForecastWorksheetViewModel
    {
        ICommand HelpCommand { get; }
        ICommand CancelCommand { get; }
        ICommand NewProjectForecastWorksheetCommand { get; }
        bool? DialogResult { get; }

        ObservableCollection<IConnectionListViewModel> Connections { get; }
        IConnectionListViewModel SelectedConnection { get; set; }
    }
}
