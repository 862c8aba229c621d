using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    public partial class MessageWithCheckbox : Window, IStronglyTypedView<IMessageWithCheckboxViewModel>
    {
        /// <summary>
        /// The view model is the DataContext. The getter returns null when the DataContext is of
        /// another type.
        /// </summary>
        public IMessageWithCheckboxViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
            get
            {
                return DataContext as IMessageWithCheckboxViewModel;
            }
        }

        public MessageWithCheckbox()
        {
            InitializeComponent();
        }

        private void ButtonInsert_Click(object sender, RoutedEventArgs e)
        {
            ButtonOK.Focus();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
