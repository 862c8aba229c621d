/*
 * Runs an asynchronous function through a void method, so callers cannot await it.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.NX.Tools.Communication
{
    public interface ITaskRunner
    {
        void Run(Func<Task> function);
    }
}
