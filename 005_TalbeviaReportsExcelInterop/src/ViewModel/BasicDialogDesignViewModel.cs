/*
 * Provides an abstract IBasicDialogViewModel whose commands and dialog result always return null
 * and whose only settable member is Owner. Views can use it as a placeholder view model with no
 * behaviour.
 */
using System;
using System.Windows.Input;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public abstract class BasicDialogDesignViewModel : IBasicDialogViewModel
    {
        /// <inheritdoc />
        public ICommand CancelCommand => null;

        /// <inheritdoc />
        public ICommand HelpCommand => null;

        /// <inheritdoc />
        public bool? DialogResult => null;

        /// <inheritdoc />
        public IntPtr? Owner { get; set; }
    }
}
