/*
 * Starts asynchronous work on the thread pool under the shutdown token, which only prevents a task
 * that has not started yet. The created task is discarded, so callers cannot await it or observe
 * its exceptions.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Talbevia.Reports.Core.Shutdown;

namespace Talbevia.NX.Tools.Communication
{
    internal class TaskRunner : ITaskRunner
    {
        private readonly IShutdownCancellationManager _shutdownCancellationManager;

        public TaskRunner([NotNull] IShutdownCancellationManager shutdownCancellationManager)
        {
            _shutdownCancellationManager = shutdownCancellationManager;
        }

        public void Run(Func<Task> function)
        {
            Task.Run(function, _shutdownCancellationManager.Token);
        }
    }
}
