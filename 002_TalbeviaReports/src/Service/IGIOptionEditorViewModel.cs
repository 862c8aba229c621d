/*
 * Backs the per-inquiry option editor with the connection and name, an editable refresh mode, a
 * local-filter flag, a smart-refresh field and key fields. It also holds candidate and
 * declared-key lists and OK and edit-key-fields commands.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.Service
{
    public interface IGIOptionEditorViewModel : IBasicDialogViewModel
    {
        IAcumaticaConnection Connection {get;}
        string Name {get;}

        InquiryRefreshMode RefreshMode {get; set;}
        /// <summary>
        /// When set, the whole inquiry is loaded and then filtered locally.
        /// </summary>
        bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }
        string SmartRefreshField {get; set;}
        string[] KeyFields {get; set; }
        ObservableCollection<string> SmartRefreshCandidates {get;}
        ObservableCollection<string> KeysFieldsCandidates {get;}
        ObservableCollection<string> DeclaredKeyFields {get;}
        string Title { get; }
        bool ShowSmartRefreshField { get; }
        bool SmartRefreshAvailable { get; }

        ICommand OKCommand { get; }
        ICommand EditKeyFieldsCommand { get; }

        /// <summary>
        /// Asynchronously fills the editor from the given option item view model.
        /// </summary>
        Task LoadDataAsync(IGIOptionItemViewModel data);
    }
}
