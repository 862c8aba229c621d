/*
 * Members shared by the dialog view models that extend it: cancel and help commands, a nullable
 * dialog result and an optional owner handle.
 */
using System;
using System.Windows.Input;

namespace Talbevia.Reports.Service
{
    public interface IBasicDialogViewModel
    {
        ICommand CancelCommand { get; }
        ICommand HelpCommand { get; }
        bool? DialogResult { get; }
        IntPtr? Owner { get; set; }
    }
}
