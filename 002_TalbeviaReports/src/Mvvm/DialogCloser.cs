/*
 * Attached property that lets a binding close a window by setting its dialog result.
 */
using System;
using System.Windows;

namespace Talbevia.Reports.Mvvm
{
    internal static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Ignored for non-windows, windows not yet loaded, and null values, so clearing the
            // bound value never closes anything.
            if (d is Window window && window.IsLoaded && e.NewValue != null)
            {
                try
                {
                    // WPF throws InvalidOperationException when a window was not opened with
                    // ShowDialog, so that case falls back to a plain Close.
                    window.DialogResult = e.NewValue as bool?;
                }
                catch (InvalidOperationException)
                {
                    window.Close();
                }
            }
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
