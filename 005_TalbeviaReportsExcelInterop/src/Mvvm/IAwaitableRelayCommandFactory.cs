/*
 * Builds awaitable relay commands from a Task-returning delegate, with or without a parameter of
 * type T and with or without a can-execute predicate. The four overloads cover these combinations.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Mvvm;

public interface IAwaitableRelayCommandFactory
{
    AwaitableRelayCommand Create(
        Func<Task> execute);

    AwaitableRelayCommand Create(
        Func<Task> execute,
        Func<bool> canExecute);

    AwaitableRelayCommand<T> Create<T>(
        Func<T, Task> execute);

    AwaitableRelayCommand<T> Create<T>(
        Func<T, Task> execute,
        Func<T, bool> canExecute);
}
