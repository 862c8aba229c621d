/*
 * Code-behind for a message window with a checkbox, bound through the view model kept in
 * DataContext. The OK button's handler only moves focus, and a left-button press on the window
 * drags it.
 */
using System.Windows;
using System.Windows.Input;

using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.View
{
    /// <summary>
    ///     Interaction logic for MessageWithCheckbox.xaml
    /// </summary>
    public partial class MessageWithCheckbox : Window, IStronglyTypedView<IMessageWithCheckboxViewModel>
    {
        public IMessageWithCheckboxViewModel ViewModel
        {
            // Null when DataContext is unset or of another type.
            get { return DataContext as IMessageWithCheckboxViewModel; }
            set { DataContext = value; }
        }

        public MessageWithCheckbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler named ButtonInsert_Click gives focus to ButtonOK and does nothing else.
        /// </summary>
        private void ButtonInsert_Click(object sender, RoutedEventArgs e)
        {
            ButtonOK.Focus();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Guards DragMove, which throws without the left button down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
