/*
 * Code-behind for a progress window. The view model is stored as the DataContext for XAML
 * bindings, and a left-button press on the window lets the user drag it.
 */
using System.Windows;
using System.Windows.Input;

using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.View
{
    /// <summary>
    /// Interaction logic for LongRunningProcess.xaml
    /// </summary>
    public partial class LongRunningProcess : Window, IStronglyTypedView<ILongRunningProcessViewModel>
    {
        public LongRunningProcess()
        {
            InitializeComponent();
        }
        public ILongRunningProcessViewModel ViewModel
        {
            // The as cast returns null when the DataContext is unset or holds another type.
            get { return DataContext as ILongRunningProcessViewModel; }
            set { DataContext = value; }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so this check guards the call.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

    }
}
