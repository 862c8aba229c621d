/*
 * Contract for showing WPF windows in three ways: modally with a parameterless view, modally bound
 * to a view model, or modelessly through an awaitable task.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Talbevia.Reports.ExcelInterop.View
{
   public interface IShowDialog
   {
      bool ShowModal<TView>() where TView : Window, new();
      bool ShowModal<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class;
      Task<bool> ShowModelessAsync<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class;
   }
   /// <summary>
   /// A window built through new() implements this so it can be given its view model through the
   /// settable property.
   /// </summary>
   public interface IStronglyTypedView<TViewModel> where TViewModel : class
   {
      TViewModel ViewModel { get; set; }
   }
}
