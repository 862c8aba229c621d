/*
 * Queues an action onto the dispatcher through MvvmLight's DispatcherHelper and returns without
 * waiting for it to run.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight.Threading;

namespace Talbevia.Reports.Util.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class DangerousRunOnMainThreadService : IDangerousRunOnMainThread
    {
        public void BeginInvoke(Action action)
        {
            DispatcherHelper.RunAsync(action);
        }
    }
}
