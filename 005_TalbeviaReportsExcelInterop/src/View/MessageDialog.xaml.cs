/*
 * Code-behind for a message window with OK and Cancel buttons. Its content comes from the view
 * model set through ViewModel, which is stored as the DataContext. The click handlers only move
 * keyboard focus, and a left-button press on the window drags it.
 */
using System.Windows;
using System.Windows.Input;

using Talbevia.Reports.ExcelInterop.ViewModel;

using Window = System.Windows.Window;

namespace Talbevia.Reports.ExcelInterop.View
{
    /// <summary>
    ///     Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : Window, IStronglyTypedView<IMessageDialogViewModel>
    {
        public IMessageDialogViewModel ViewModel
        {
            // Yields null if DataContext holds something that is not an IMessageDialogViewModel.
            get { return DataContext as IMessageDialogViewModel; }
            set { DataContext = value; }
        }

        public MessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only moves keyboard focus to the clicked button, taking it from whichever control held
        /// it.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            ButtonOk.Focus();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ButtonCancel.Focus();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not pressed, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
