/*
 * A TextBox that blocks typed input not matching the RegEx dependency property. The pattern is
 * compiled lazily and cached until RegExText is set again.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talbevia.Reports.Mvvm.Control
{
    internal class RegExTextBox : TextBox
    {
        public static readonly DependencyProperty RegExProperty =
            DependencyProperty.Register
            (
                "RegEx", typeof(string), typeof(RegExTextBox), new PropertyMetadata(string.Empty)
            );

        private Regex _regEx;

        /// <summary>
        /// Compiled on first use from RegExText and reused until the setter clears _regEx. The
        /// default empty pattern matches any input.
        /// </summary>
        private Regex RegEx => _regEx ?? (_regEx = new Regex(RegExText));

        public string RegExText
        {
            get => (string)GetValue(RegExProperty);
            set
            {
                SetValue(RegExProperty, value);
                _regEx = null;
            }
        }

        /// <summary>
        /// e.Text holds only the newly entered characters, so the pattern is tested against each
        /// input chunk. Marking it handled stops the insertion.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // if text is not according to specified regex, disable it
            if (!RegEx.IsMatch(e.Text))
                e.Handled = true;
            // and call base
            base.OnPreviewTextInput(e);
        }
    }
}
