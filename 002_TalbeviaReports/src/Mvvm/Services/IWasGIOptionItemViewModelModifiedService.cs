/*
 * Reports, from an item view model and its editor view model, whether the item was modified.
 */
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Mvvm.Services
{
    public interface IWasGIOptionItemViewModelModifiedService
    {
        bool WasItemViewModelModified(IGIOptionItemViewModel itemViewModel, IGIOptionEditorViewModel itemEditorViewModel);
    }
}
