/*
 * Supplies an IGIOptionEditorViewModel whose constructor fills sample options for one inquiry,
 * "AmazingGI". It sets smart refresh on a chosen field, three key fields, two smart-refresh
 * candidates, and every display flag on. Commands are null, and LoadDataAsync completes at once
 * without reading its argument. Dialog members come from BasicDialogDesignViewModel.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel.Design
{
    public class GIOptionEditorDesignViewModel
        : BasicDialogDesignViewModel
        , IGIOptionEditorViewModel
    {
        public GIOptionEditorDesignViewModel()
        {
            Name = "AmazingGI";
            RefreshMode = InquiryRefreshMode.SmartRefresh;
            // The chosen field is one of the two SmartRefreshCandidates set below, so a list bound
            // to both shows it as selected.
            SmartRefreshField = "LastModifiedDateTime";
            KeyFields = new[] { "key2", "key3", "key4" };
            SmartRefreshCandidates = new ObservableCollection<string>(new string[] { "Date", "LastModifiedDateTime" });
            // Built from Name, so Name must be assigned first. In this order it reads "AmazingGI -
            // Options". If Name were still null, it would read " - Options".
            Title = Name + " - Options";
            ShowSmartRefreshField = true;
            SmartRefreshAvailable = true;
            ShouldLoadEntireInquiryAndFilterLocally = true;
        }

        /// <summary>
        /// Connection, KeysFieldsCandidates and DeclaredKeyFields are never assigned, so they stay
        /// null.
        /// </summary>
        public IAcumaticaConnection Connection { get; }

        public string Name { get; }

        public InquiryRefreshMode RefreshMode { get; set; }

        public string SmartRefreshField { get; set; }

        public string[] KeyFields { get; set; }

        public ObservableCollection<string> SmartRefreshCandidates { get; }

        public ObservableCollection<string> KeysFieldsCandidates { get; }

        public ObservableCollection<string> DeclaredKeyFields { get; }

        public string Title { get; }

        public bool ShowSmartRefreshField { get; }

        public bool SmartRefreshAvailable { get; }

        public ICommand OKCommand => null;

        public ICommand EditKeyFieldsCommand => null;

        public bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }

        public Task LoadDataAsync(IGIOptionItemViewModel data)
        {
            return Task.CompletedTask;
        }
    }
}
