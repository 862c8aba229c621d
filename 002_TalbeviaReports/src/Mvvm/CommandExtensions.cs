/*
 * Lets any ICommand be asked to raise CanExecuteChanged; commands without IRaiseCanExecuteChanged
 * are left untouched.
 */
using System.Windows.Input;

namespace Talbevia.Reports.Mvvm
{
    public static class CommandExtensions
    {
        public static void RaiseCanExecuteChanged(
            this ICommand command)
        {
            if (command is IRaiseCanExecuteChanged raiseCommand)
            {
                raiseCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
