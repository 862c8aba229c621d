/*
 * Backs the key-fields dialog with two lists, the chosen key fields and the available candidates,
 * each with its own selected index. It offers commands to add, remove, move up, move down and
 * confirm.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Talbevia.Reports.ViewModel;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.Service
{
    public interface IGIKeyFieldsViewModel : IBasicDialogViewModel
    {
        ICommand OKCommand { get; }
        ICommand AddCommand { get; }
        ICommand RemoveCommand { get; }
        ICommand MoveUpCommand { get; }
        ICommand MoveDownCommand { get; }

        /// <summary>
        /// Fills both lists from all the candidates, the current key field names and the inquiry
        /// name.
        /// </summary>
        void Load(IEnumerable<KeyFieldsItemViewModel> allCandidates, string[] currentKeyFields, string giName);

        ObservableCollection<KeyFieldsItemViewModel> KeyFieldItems { get; }
        int SelectedKeyFieldIndex { get; set; }

        ObservableCollection<KeyFieldsItemViewModel> AvailableKeysFields { get; }
        int SelectedKeysFieldsCandidateIndex { get; set; }

        string Title { get; }
    }
}
