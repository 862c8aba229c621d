using System.Windows;
using System.Windows.Interop;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Gives a plain Window a typed ViewModel property backed by its DataContext.
    /// </summary>
    public class StronglyTypedViewManager<TViewModel> : IStronglyTypedView<TViewModel> where TViewModel : class
    {
        private readonly Window _window;

        public StronglyTypedViewManager(Window window)
        {
            _window = window;
        }

        public TViewModel ViewModel
        {
            get
            {
                return _window.DataContext as TViewModel;
            }
            set
            {
                _window.DataContext = value;
                // EnsureHandle creates the native handle before the window is shown, so the view
                // model receives a usable owner handle right away.
                if (value is IBasicDialogViewModel dialogViewModel)
                    dialogViewModel.Owner = new WindowInteropHelper(_window).EnsureHandle();
            }
        }
    }
}
