/*
 * Base for dialog view models. DialogResult stays null while the dialog is open, CancelCommand
 * sets it to false, and subclasses set it to true on confirmation; each change raises
 * PropertyChanged through Set. HelpCommand opens the subclass's HelpUrl.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel
{
    public abstract class BasicDialogViewModel : ViewModelBase, IBasicDialogViewModel
    {
        private bool? _dialogResult;
        private ICommand _cancelCommand;
        private ICommand _helpCommand;
        public abstract string HelpUrl { get; }

        public ICommand CancelCommand
        {
            // Each command is created on first read and then cached, so every binding gets the
            // same instance.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(CloseDialog)); }
        }

        public ICommand HelpCommand
        {
            get { return _helpCommand ?? (_helpCommand = new RelayCommand(ShowHelp)); }
        }
        public bool? DialogResult
        {
            get { return _dialogResult; }
            protected set { Set(ref _dialogResult, value); }
        }

        public IntPtr? Owner { get; set; }

        protected virtual void CloseDialog()
        {
            DialogResult = false;
        }

        private void ShowHelp()
        {
            Process.Start(HelpUrl);
        }
    }
}
