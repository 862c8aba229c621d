/*
 * Backs the workbook options dialog with refresh and formula-removal flags and the account balance
 * sign. It also holds a list of option items, one per inquiry, each edited through an async
 * command that takes the item.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Service
{
    public interface IOptionsViewModel
    {
        ICommand HelpCommand { get; }
        ICommand CancelCommand { get; }
        ICommand OKCommand { get; }
        IAsyncCommand<IGIOptionItemViewModel> EditGIOptionCommand {get;}
        bool? DialogResult { get; }
        bool RefreshDataOnOpen { get; set; }
        bool RefreshExternalDataOnRefresh { get; set; }
        bool IgnoreNoMatchRange { get; set; }
        bool ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm { get; set; }
        BalanceSign AccountBalanceSign { get; set; }
        ObservableCollection<IGIOptionItemViewModel> GIOptionItems { get; set; }
        /// <summary>
        /// Whether the per-inquiry options section is shown.
        /// </summary>
        bool ShouldShowGIOptions { get; }
    }
}
