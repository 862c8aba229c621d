/*
 * Prompts that return a Windows Forms DialogResult: an error with OK and Cancel, a titled
 * OK/Cancel confirmation, and a titled Yes/No confirmation. Each prompt takes an optional owner
 * handle.
 */
using System;
using System.Windows.Forms;

namespace Talbevia.Reports.Mvvm.Services
{
    public interface IShowConfirmationDialog
    {
        DialogResult ShowErrorOkCancel(string message, IntPtr? owner = null);
        DialogResult ShowConfirmationOkCancel(string title, string message, IntPtr? owner = null);
        DialogResult ShowConfirmationYesNo(string title, string message, IntPtr? owner = null);
    }
}
