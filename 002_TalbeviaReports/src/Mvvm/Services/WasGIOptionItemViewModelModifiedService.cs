using System;
using System.Linq;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Mvvm.Services
{
    public class WasGIOptionItemViewModelModifiedService : IWasGIOptionItemViewModelModifiedService
    {
        /// <summary>
        /// A change of the refresh mode, the smart refresh field, local filtering or the ordered
        /// key fields counts as a modification. A missing key field list equals an empty one.
        /// </summary>
        public bool WasItemViewModelModified(IGIOptionItemViewModel itemViewModel, IGIOptionEditorViewModel itemEditorViewModel)
        {
            return itemViewModel.RefreshMode != itemEditorViewModel.RefreshMode
                || itemViewModel.SmartRefreshField != itemEditorViewModel.SmartRefreshField
                || itemViewModel.ShouldLoadEntireInquiryAndFilterLocally != itemEditorViewModel.ShouldLoadEntireInquiryAndFilterLocally
                || !(itemViewModel.KeyFields ?? Array.Empty<string>()).SequenceEqual(itemEditorViewModel.KeyFields ?? Array.Empty<string>());
        }
    }
}
