/*
 * Backs the chart-of-accounts insertion dialog with a connection list, the selected connection and
 * the insert command, plus the shared dialog members.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.Service
{
    public interface IInsertChartOfAccountsViewModel : IBasicDialogViewModel
    {
        ICommand InsertChartOfAccountsCommand { get; }
        ObservableCollection<IConnectionListViewModel> Connections { get; }
        IConnectionListViewModel SelectedConnection { get; set; }
    }
}
