/*
 * Shows WPF windows in three ways: modally by view type alone, modally with a view model paired to
 * a strongly typed view, or modeless with an awaitable boolean result.
 */
using System.Windows;
using System.Windows.Forms;

namespace Talbevia.Reports.View
{
    public interface IShowDialog
    {
        bool ShowModal<TView>()
            where TView : Window, new();

        bool ShowModal<TView, TViewModel>(TViewModel viewModel)
            where TView : Window, IStronglyTypedView<TViewModel>, new()
            where TViewModel : class;

        System.Threading.Tasks.Task<bool> ShowModelessAsync<TView, TViewModel>(TViewModel viewModel)
            where TView : Window, IStronglyTypedView<TViewModel>, new()
            where TViewModel : class;
    }
}
