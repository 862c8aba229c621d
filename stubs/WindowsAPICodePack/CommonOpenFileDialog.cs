// Stand-in for WindowsAPICodePack's CommonOpenFileDialog (not served), written from the add-in's
// calls: a folder picker shown through Windows Forms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public sealed class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog _folderDialog = new FolderBrowserDialog();
        private readonly OpenFileDialog _fileDialog = new OpenFileDialog();

        public bool IsFolderPicker { get; set; }

        public string FileName => IsFolderPicker ? _folderDialog.SelectedPath : _fileDialog.FileName;

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            var owner = ownerWindowHandle == IntPtr.Zero ? null : new OwnerWindow(ownerWindowHandle);
            var result = IsFolderPicker ? _folderDialog.ShowDialog(owner) : _fileDialog.ShowDialog(owner);
            return result == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            _folderDialog.Dispose();
            _fileDialog.Dispose();
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
