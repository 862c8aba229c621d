using System;
using System.Diagnostics;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    /// <summary>
    /// Provides a base class for other view models that want to implement
    /// <c>Cancel</c> and <c>Help</c> handling for a modal dialog view.
    /// </summary>
    public abstract class BasicDialogViewModel : ViewModelBase, IBasicDialogViewModel
    {
        bool? _dialogResult;

        private ICommand _cancelCommand;
        private ICommand _helpCommand;

        /// <summary>
        /// Commands are created lazily on first access and then reused.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CloseDialog));
        public ICommand HelpCommand => _helpCommand ?? (_helpCommand = new RelayCommand(ShowHelp));

        public abstract string HelpUrl { get; }

        /// <inheritdoc />
        public bool? DialogResult
        {
            get => _dialogResult;
            // Set raises PropertyChanged so the view can react to the new result.
            protected set => Set(ref _dialogResult, value);
        }

        /// <inheritdoc />
        public IntPtr? Owner { get; set; }

        /// <summary>
        /// Cancel sets the result to false; subclasses may override this to add cleanup.
        /// </summary>
        protected virtual void CloseDialog()
        {
            DialogResult = false;
        }

        void ShowHelp()
        {
            // Process.Start with a URL opens it through the shell, normally in the default
            // browser.
            Process.Start(HelpUrl);
        }
    }
}
