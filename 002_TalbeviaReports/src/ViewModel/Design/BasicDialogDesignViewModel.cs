/*
 * Gives IBasicDialogViewModel an abstract, inert base for the sample view models in this folder.
 * Its commands and DialogResult always return null, and its three message methods do nothing.
 */
using System;
using System.Windows.Input;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Design
{
    public abstract class BasicDialogDesignViewModel
        : IBasicDialogViewModel
    {
        public ICommand CancelCommand
        {
            get { return null; }
        }

        public ICommand HelpCommand
        {
            get { return null; }
        }

        public bool? DialogResult
        {
            get { return null; }
        }

        /// <summary>
        /// Owner is the only member here that keeps a value set on it.
        /// </summary>
        public IntPtr? Owner
        {
            get;
            set;
        }

        public void SendErrorMessage(string message, string title)
        {
        }

        public void SendInfoMessage(string message, string title)
        {
        }

        public void SendWarningMessage(string message, string title)
        {
        }
    }
}
