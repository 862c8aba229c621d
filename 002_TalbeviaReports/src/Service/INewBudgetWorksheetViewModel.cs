/*
 * Backs the new budget worksheet dialog with help, cancel and create commands and a nullable
 * dialog result. It also holds a connection list with its selection and a financial year string.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Talbevia.Reports.Service
{
    public interface INewBudgetWorksheetViewModel
    {
        ICommand HelpCommand { get; }
        ICommand CancelCommand { get; }
        ICommand NewBudgetWorksheetCommand { get; }
        bool? DialogResult { get; }

        ObservableCollection<IConnectionListViewModel> Connections { get; }
        IConnectionListViewModel SelectedConnection { get; set; }

        string FinancialYear { get; set; }
    }
}
