/*
 * Awaitable command whose T is contravariant; CanExecute takes an object and Command exposes a WPF
 * ICommand.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Mvvm;

using System.Windows.Input;

public interface IAsyncCommand<in T>: IRaiseCanExecuteChanged
{
    Task ExecuteAsync(T obj);

    bool CanExecute(object obj);

    ICommand Command { get; }
}
