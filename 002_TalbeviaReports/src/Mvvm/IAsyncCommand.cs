/*
 * Async command that takes a typed argument, with a can-execute check and a plain ICommand view
 * for binding.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Talbevia.Reports.Mvvm
{
    public interface IAsyncCommand<in T> : IRaiseCanExecuteChanged
    {
        Task ExecuteAsync(T obj);
        bool CanExecute(object obj);
        ICommand Command { get; }
    }
}
