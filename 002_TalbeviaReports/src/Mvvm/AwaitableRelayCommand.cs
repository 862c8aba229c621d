/*
 * Adapts parameterless async delegates to the generic AwaitableRelayCommand<object> by wrapping
 * them in lambdas that ignore the command parameter, passing keepTargetAlive through unchanged.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Mvvm
{
    internal class AwaitableRelayCommand : AwaitableRelayCommand<object>, IAsyncCommand
    {
        public AwaitableRelayCommand(Func<Task> executeMethod, bool keepTargetAlive = false)
            : base(o => executeMethod(), keepTargetAlive)
        {
        }

        public AwaitableRelayCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod, bool keepTargetAlive = false)
            : base(o => executeMethod(), o => canExecuteMethod(), keepTargetAlive)
        {
        }
    }
}
