/*
 * Backs the dialog that edits one inquiry's refresh options: refresh mode, smart-refresh field,
 * key fields, and whether to load the entire inquiry and filter locally. LoadDataAsync resolves
 * per-connection services, fills the candidate lists and then the current values. Setting
 * KeyFields or RefreshMode starts an asynchronous validation that checks each key against the
 * server, fixes its casing and reports problems through INotifyDataErrorInfo. Validations are
 * versioned so that only the latest run publishes results. OK waits for the pending run and closes
 * only when no error remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{    
    class GIOptionEditorViewModel : BasicDialogViewModel, IGIOptionEditorViewModel, INotifyDataErrorInfo
    {
        private InquiryRefreshMode _refreshMode;
        private string _smartRefreshField;
        private string[] _keyFields;
        private bool _showSmartRefreshField;
        private ObservableCollection<string> _smartRefreshCandidates;
        private ObservableCollection<string> _keysFieldsCandidates;
        private ObservableCollection<string> _declaredKeyFields;
        /// <summary>
        /// Holds at most one message per property; a later AddError for the same property replaces
        /// the earlier one.
        /// </summary>
        private readonly Dictionary<string, string> _validationErrors = new Dictionary<string, string>();
        /// <summary>
        /// Incremented by each validation run; a run whose number is no longer current drops its
        /// results.
        /// </summary>
        private int _keyFieldsValidationVersion;
        /// <summary>
        /// The most recently started validation, which OK awaits.
        /// </summary>
        private Task _keyFieldsValidation;
        private string _title;
        private string _name;
        private bool _smartRefreshAvailable;
        private readonly IGIKeyFieldsEditor _keyFieldsEditor;
        private readonly IConnectionScopeResolver _connectionScopeResolver;
        private ICommand _editKeyFieldsCommand;
        private ICommand _oKCommand;
        private bool _shouldLoadEntireInquiryAndFilterLocally;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _validationErrors.Count > 0;
        public override string HelpUrl
        {
            get
            {
                return "https://support.vendor.example/hc/articles/360043984151";
            }
        }

        public ICommand OKCommand
        {
            get { return _oKCommand ?? (_oKCommand = new RelayCommand(OK)); }
        }

        public ICommand EditKeyFieldsCommand
        {
            get { return _editKeyFieldsCommand ?? (_editKeyFieldsCommand = new RelayCommand(EditKeyFields)); }
        }

        public GIOptionEditorViewModel(IGIKeyFieldsEditor keyFieldsEditor,
            IConnectionScopeResolver connectionScopeResolver)
        {
            _keyFieldsEditor = keyFieldsEditor;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public async Task LoadDataAsync(IGIOptionItemViewModel data)
        {
            // Connection must be set before any Resolve call, because the services are looked up
            // for that connection.
            Connection = data.Connection;

            Name = data.Name;

            var propsOperator = _connectionScopeResolver.Resolve<IEntityPropsOperations>(Connection);
            var candidates = await _connectionScopeResolver.Resolve<IGetGISmartRefreshCandidates>(Connection)
                .GetSmartRefreshCandidateColumnNamesAsync(data.Name);
            SmartRefreshCandidates = new ObservableCollection<string>(candidates);

            // Key candidates are loaded before KeyFields is assigned, because the validation that
            // assignment starts maps each valid key to a name in KeysFieldsCandidates.
            var fieldNames = await propsOperator.GetAllFieldNamesAsync(data.Name);
            KeysFieldsCandidates = new ObservableCollection<string>(fieldNames);

            fieldNames = await propsOperator.GetDeclaredKeyFieldsAsync(data.Name);
            DeclaredKeyFields = new ObservableCollection<string>(fieldNames);

            KeyFields = data.KeyFields;

            // RefreshMode is set before SmartRefreshField because its setter preselects the first
            // candidate in smart-refresh mode. The next line then restores the saved field.
            RefreshMode = data.RefreshMode;

            SmartRefreshField = data.SmartRefreshField;
            SmartRefreshAvailable = SmartRefreshCandidates.Count > 0;
            ShouldLoadEntireInquiryAndFilterLocally = data.ShouldLoadEntireInquiryAndFilterLocally;
        }

        private async void OK()
        {
            // This loops rather than awaiting once, because a new validation may replace
            // _keyFieldsValidation while the current one is being awaited.
            while (_keyFieldsValidation != null && !_keyFieldsValidation.IsCompleted)
                await _keyFieldsValidation;
            if (!HasErrors)
                DialogResult = true;
        }

        private void EditKeyFields()
        {
            // Each candidate is flagged as a key when the server declares it one.
            var viewModels = KeysFieldsCandidates
                .Select(c => new KeyFieldsItemViewModel(c, DeclaredKeyFields.Contains(c)));
            var keyFields = _keyFieldsEditor.Show(viewModels, KeyFields, Name);
            // A null result leaves the keys unchanged, and an identical list is not reassigned, so
            // no needless validation runs.
            if (keyFields != null && (KeyFields == null || !KeyFields.SequenceEqual(keyFields)))
            {
                KeyFields = keyFields;
            }
        }

        public IAcumaticaConnection Connection { get; private set; }

        public string Title
        {
            get { return _title; }
            private set { Set(ref _title, value); }
        }

        public bool SmartRefreshAvailable
        {
            get { return _smartRefreshAvailable; }
            private set { Set(ref _smartRefreshAvailable, value); }
        }

        public string Name
        {
            get { return _name; }
            private set
            {
                // Title is recomputed only when the name actually changes.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                    Title = string.Format(Resources.GIOptionTitleFormat, value);
                }
            }
        }
        public ObservableCollection<string> SmartRefreshCandidates
        {
            get { return _smartRefreshCandidates ?? (_smartRefreshCandidates = new ObservableCollection<string>()); }
            private set { Set(ref _smartRefreshCandidates, value); }
        }

        public ObservableCollection<string> KeysFieldsCandidates
        {
            get { return _keysFieldsCandidates ?? (_keysFieldsCandidates = new ObservableCollection<string>()); }
            private set { Set(ref _keysFieldsCandidates, value); }
        }

        public ObservableCollection<string> DeclaredKeyFields
        {
            get { return _declaredKeyFields ?? (_declaredKeyFields = new ObservableCollection<string>()); }
            private set { Set(ref _declaredKeyFields, value); }
        }

        public bool ShowSmartRefreshField
        {
            get { return _showSmartRefreshField; }
            private set { Set(ref _showSmartRefreshField, value); }
        }

        public InquiryRefreshMode RefreshMode
        {
            get { return _refreshMode; }
            set
            {
                // Any mode other than smart refresh hides and clears the field. Validation reruns
                // on every assignment, even an unchanged one, because the required-keys rule
                // depends on the mode.
                Set(ref _refreshMode, value);
                if (_refreshMode == InquiryRefreshMode.SmartRefresh)
                {
                    ShowSmartRefreshField = true;

                    if (SmartRefreshCandidates.Count > 0)
                        SmartRefreshField = SmartRefreshCandidates[0];
                }
                else
                {
                    ShowSmartRefreshField = false;
                    SmartRefreshField = null;
                }
                _keyFieldsValidation = ValidateKeyFieldsObservedAsync(_keyFields);
            }
        }

        public string SmartRefreshField
        {
            get { return _smartRefreshField; }
            set { Set(ref _smartRefreshField, value); }
        }

        public string[] KeyFields
        {
            get { return _keyFields; }
            set
            {
                Set(ref _keyFields, value);
                _keyFieldsValidation = ValidateKeyFieldsObservedAsync(_keyFields);
            }
        }
        public bool ShouldLoadEntireInquiryAndFilterLocally
        {
            get { return _shouldLoadEntireInquiryAndFilterLocally; }
            set { Set(ref _shouldLoadEntireInquiryAndFilterLocally, value); }
        }

        private async Task ValidateKeyFields(string[] keyFields)
        {
            var version = ++_keyFieldsValidationVersion;
            RemoveError(nameof(KeyFields));
            if (RefreshMode == InquiryRefreshMode.SmartRefresh)
            {
                // A list holding one blank entry counts as empty, so smart refresh with keys [" "]
                // gets the required-keys error.
                if (keyFields == null
                    || keyFields.Length == 0 || keyFields.Length == 1 && string.IsNullOrWhiteSpace(keyFields[0]))
                {
                    AddError(nameof(KeyFields), Resources.KeysRequiredForSmartRefresh);
                }
            }

            if (keyFields == null || keyFields.Length == 0)
                return;

            var propsOperator = _connectionScopeResolver.Resolve<IEntityPropsOperations>(Connection);
            List<string> invalidFields = new List<string>();
            List<string> newKeyFields = new List<string>();
            for (int i = 0; i < keyFields.Length; i++)
            {
                var fieldName = keyFields[i];
                // Blank entries are skipped, which drops them from the normalised list.
                if (string.IsNullOrWhiteSpace(fieldName))
                {
                    continue;
                }
                // Unknown names are kept as typed and reported. Known names take the candidate's
                // spelling, matched ignoring case. For example, with candidate OrderNbr,
                // ["ordernbr", "Foo"] becomes ["OrderNbr", "Foo"] and Foo is listed as invalid.
                if (!await propsOperator.FieldNameExistsAsync(Name, fieldName))
                {
                    invalidFields.Add(fieldName);
                    newKeyFields.Add(fieldName);
                }
                else
                {
                    newKeyFields.Add(KeysFieldsCandidates.First(k => k.Equals(fieldName, StringComparison.OrdinalIgnoreCase)));
                }
            }
            // A newer run started during the awaits above, so this run's findings are stale and
            // are discarded.
            if (version != _keyFieldsValidationVersion)
                return;
            if (invalidFields.Count > 0)
            {
                AddError(nameof(KeyFields), string.Format(Resources.GIOptionsInvalidKeys, invalidFields.Aggregate((a, b) => a + ", " + b)));
            }

            // The field is written directly, not through the setter, so publishing the normalised
            // keys does not start another validation.
            if (!_keyFields.SequenceEqual(newKeyFields, StringComparer.Ordinal))
            {
                _keyFields = newKeyFields.ToArray();
                RaisePropertyChanged(nameof(KeyFields));
            }
        }
        private async Task ValidateKeyFieldsObservedAsync(string[] keyFields)
        {
            // ValidateKeyFields increments the version before its first await, so the value read
            // here is this run's own number.
            var validation = ValidateKeyFields(keyFields);
            var version = _keyFieldsValidationVersion;
            try
            {
                await validation;
            }
            catch (Exception ex)
            {
                // A failing lookup is reported as a KeyFields error only for the current run;
                // exceptions from a stale run are swallowed.
                if (version == _keyFieldsValidationVersion)
                    AddError(nameof(KeyFields), ex.Message);
            }
        }

        private void AddError(string propertyName, string message)
        {
            _validationErrors[propertyName] = message;
            RaiseErrorsChanged(propertyName);
        }

        private void RemoveError(string propertyName)
        {
            _validationErrors.Remove(propertyName);
            // ErrorsChanged is raised even when nothing was stored, so bound controls recheck the
            // property.
            RaiseErrorsChanged(propertyName);
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Returns null for an empty property name or a property without an error; otherwise
            // returns a one-item array with its message.
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }
            return new string[] { _validationErrors[propertyName] };
        }
    }
}
