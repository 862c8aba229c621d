/*
 * Provides a fixed IGIKeyFieldsViewModel on top of BasicDialogDesignViewModel. The constructor
 * fills eight available key fields and three chosen key fields, sets a selected index for each
 * list, and sets a title. All commands are null. Load ignores its arguments, so the constructor's
 * sample data is all the view ever gets.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel.Design
{
    public class DummyGIKeyFieldsViewModel
        : BasicDialogDesignViewModel
        , IGIKeyFieldsViewModel
    {
        public DummyGIKeyFieldsViewModel()
        {
            // The third entry has a much longer name than the rest, so the list gets one item that
            // is wider than usual.
            AvailableKeysFields = new ObservableCollection<KeyFieldsItemViewModel>(new[]
            {
                new KeyFieldsItemViewModel("key1", true),
                new KeyFieldsItemViewModel("key5", false),
                new KeyFieldsItemViewModel("key6key6key6key6key6key6key6key6", false),
                new KeyFieldsItemViewModel("key7", false),
                new KeyFieldsItemViewModel("key8", false),
                new KeyFieldsItemViewModel("key9", true),
                new KeyFieldsItemViewModel("key10", false),
                new KeyFieldsItemViewModel("key11", false),
            });
            // Uses key names that do not appear among the available fields above, so the two lists
            // never share an item.
            KeyFieldItems = new ObservableCollection<KeyFieldsItemViewModel>(new[]
            {
                new KeyFieldsItemViewModel("key2", true),
                new KeyFieldsItemViewModel("key3", false),
                new KeyFieldsItemViewModel("key4", false)
            });

            // Both are zero-based positions. Index 2 selects "key4", the last of the three entries
            // in KeyFieldItems.
            SelectedKeyFieldIndex = 2;
            SelectedKeysFieldsCandidateIndex = 1;
            Title = "Some fancy dynamic title";
        }

        public ObservableCollection<KeyFieldsItemViewModel> KeyFieldItems { get; }

        public ObservableCollection<KeyFieldsItemViewModel> AvailableKeysFields { get; }

        public string Title { get; }

        public int SelectedKeyFieldIndex { get; set; }

        public int SelectedKeysFieldsCandidateIndex { get; set; }

        public ICommand OKCommand => null;

        public ICommand AddCommand => null;

        public ICommand RemoveCommand => null;

        public ICommand MoveUpCommand => null;

        public ICommand MoveDownCommand => null;

        /// <summary>
        /// The empty body leaves both lists and both indexes as the constructor set them, whatever
        /// is passed in.
        /// </summary>
        public void Load(IEnumerable<KeyFieldsItemViewModel> allCandidates, string[] currentKeyFields, string giName)
        {
        }
    }
}
