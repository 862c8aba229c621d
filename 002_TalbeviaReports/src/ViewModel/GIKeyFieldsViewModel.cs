/*
 * Edits an ordered list of key fields by moving items between a candidate list and a key list.
 * Load fills both lists. Add and Remove move the selected item across and keep each side's
 * selection on a neighbouring item. MoveUp and MoveDown reorder keys by swapping with the
 * neighbour. Both selected indexes use -1 for no selection. OK sets DialogResult to true so the
 * caller can read KeyFieldItems in their final order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{
    public class GIKeyFieldsViewModel : BasicDialogViewModel, IGIKeyFieldsViewModel
    {
        private ObservableCollection<KeyFieldsItemViewModel> _keyFieldItems;
        private ObservableCollection<KeyFieldsItemViewModel> _availableKeysFields;
        private int _selectedKeyFieldIndex;
        private int _selectedKeysFieldsCandidateIndex;
        private ICommand _moveDownCommand;
        private ICommand _moveUpCommand;
        private ICommand _removeCommand;
        private ICommand _addCommand;
        private ICommand _oKCommand;
        public override string HelpUrl { get { return "https://support.vendor.example/hc/articles/360043984151"; } }
        public ICommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new RelayCommand(Add)); }
        }

        public ICommand MoveDownCommand
        {
            get { return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(MoveDown)); }
        }

        public ICommand MoveUpCommand
        {
            get { return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(MoveUp)); }
        }

        public ICommand OKCommand
        {
            get { return _oKCommand ?? (_oKCommand = new RelayCommand(OK)); }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(Remove)); }
        }
        public string Title { get; private set; }

        public ObservableCollection<KeyFieldsItemViewModel> KeyFieldItems
        {
            // Each getter creates an empty collection on first read, so bindings and Add never see
            // null before Load runs.
            get { return _keyFieldItems ?? (_keyFieldItems = new ObservableCollection<KeyFieldsItemViewModel>()); }
            private set { Set(ref _keyFieldItems, value); }
        }

        public ObservableCollection<KeyFieldsItemViewModel> AvailableKeysFields
        {
            get { return _availableKeysFields ?? (_availableKeysFields = new ObservableCollection<KeyFieldsItemViewModel>()); }
            private set { Set(ref _availableKeysFields, value); }
        }


        public int SelectedKeyFieldIndex
        {
            get { return _selectedKeyFieldIndex; }
            set { Set(ref _selectedKeyFieldIndex, value); }
        }

        public int SelectedKeysFieldsCandidateIndex
        {
            get { return _selectedKeysFieldsCandidateIndex; }
            set { Set(ref _selectedKeysFieldsCandidateIndex, value); }
        }

        private void OK()
        {
            DialogResult = true;
        }

        private void Add()
        {
            int index = SelectedKeysFieldsCandidateIndex;
            if (index < 0 || AvailableKeysFields.Count == 0)
                return;
            var fieldViewModel = AvailableKeysFields[index];
            AvailableKeysFields.RemoveAt(index);
            // The item goes right after the selected key, or at the top when no key is selected,
            // or alone into an empty list, and it becomes the selected key.
            if (KeyFieldItems.Count == 0)
            {
                KeyFieldItems.Add(fieldViewModel);
                SelectedKeyFieldIndex = 0;
            }
            else if (SelectedKeyFieldIndex < 0)
            {
                KeyFieldItems.Insert(0, fieldViewModel);
                SelectedKeyFieldIndex = 0;
            }
            else
            {
                int newIndex = SelectedKeyFieldIndex + 1;
                KeyFieldItems.Insert(newIndex, fieldViewModel);
                SelectedKeyFieldIndex = newIndex;

            }

            // Candidate selection moves to the item that slid into the freed slot, or steps back
            // one if the last item was taken. For example, index 2 in [A,B,C] leaves [A,B] and
            // selects 1, and taking the only candidate leaves -1.
            if (index == AvailableKeysFields.Count)
            {
                SelectedKeysFieldsCandidateIndex = index - 1;
                return;
            }

            if (AvailableKeysFields.Count > 0)
            {
                SelectedKeysFieldsCandidateIndex = index;
            }
        }

        private void Remove()
        {
            int index = SelectedKeyFieldIndex;
            if (index < 0 || KeyFieldItems.Count == 0)
                return;
            var fieldViewModel = KeyFieldItems[index];
            KeyFieldItems.RemoveAt(index);
            AvailableKeysFields.Add(fieldViewModel);
            // Candidates are re-sorted with declared keys first, then by name. A new collection is
            // assigned so the setter raises PropertyChanged for the whole list.
            AvailableKeysFields = new ObservableCollection<KeyFieldsItemViewModel>(AvailableKeysFields
                .OrderBy(i => i.IsKey ? 0 : 1)
                .ThenBy(i => i.Name));

            // Key selection stays on the same index, now the next item, or steps back when the
            // last key was removed. For example, removing index 1 from [A,B] selects 0, and an
            // emptied list gets -1.
            if (index == KeyFieldItems.Count)
            {
                SelectedKeyFieldIndex = index - 1;
                return;
            }
            SelectedKeyFieldIndex = index;
        }

        private void MoveUp()
        {
            if (SelectedKeyFieldIndex <= 0)
                return;
            SwapSelectedKeyField(i => i - 1);
        }

        private void MoveDown()
        {
            // Nothing moves when no key is selected or the last key is selected, so the neighbour
            // index stays in range.
            if (SelectedKeyFieldIndex < 0 || SelectedKeyFieldIndex == KeyFieldItems.Count - 1)
                return;
            SwapSelectedKeyField(i => i + 1);
        }

        /// <summary>
        /// getNeighbourIndex maps the selected index to its neighbour. Callers check that the result is in
        /// range. The selection follows the moved item.
        /// </summary>
        private void SwapSelectedKeyField(Func<int, int> getNeighbourIndex)
        {
            int index1 = SelectedKeyFieldIndex;
            int index2 = getNeighbourIndex(index1);
            var temp = KeyFieldItems[index2];
            KeyFieldItems[index2] = KeyFieldItems[index1];
            KeyFieldItems[index1] = temp;
            SelectedKeyFieldIndex = index2;
        }

        public void Load(IEnumerable<KeyFieldsItemViewModel> allCandidates, string[] currentKeyFields, string giName)
        {
            if (allCandidates == null)
            {
                throw new ArgumentNullException(nameof(allCandidates));
            }
            // Fields already in the current key list are left out of the candidates, which are
            // ordered with declared keys first and then by name.
            AvailableKeysFields = new ObservableCollection<KeyFieldsItemViewModel>(allCandidates
                .Where(c => currentKeyFields?.Contains(c.Name) != true)
                .OrderBy(i => i.IsKey ? 0 : 1)
                .ThenBy(i => i.Name));

            if (currentKeyFields != null)
            {
                // Keys keep the caller's order. IsKey comes from the candidate with the exact same
                // name and is false for a name no candidate has. With a null key list the existing
                // KeyFieldItems stay. Otherwise the last key is selected, or -1 for an empty list.
                KeyFieldItems = new ObservableCollection<KeyFieldsItemViewModel>(
                    currentKeyFields.Select(k => new KeyFieldsItemViewModel(k,
                                    allCandidates.FirstOrDefault(c => c.Name == k)?.IsKey == true)));
                SelectedKeyFieldIndex = KeyFieldItems.Count - 1;
            }
            Title = string.Format(Resources.GIKeyFieldsEditTitleFormat, giName);
        }
    }
}
