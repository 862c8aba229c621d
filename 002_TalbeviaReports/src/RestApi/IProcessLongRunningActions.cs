/*
 * Runs a long-running API action. The action comes as a delegate that, given the API accessor,
 * returns a task of an untyped response.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports.RestApi
{
    public interface IProcessLongRunningActions<TApi>
        where TApi : IApiAccessor
    {
        Task ProcessLongRunningAction(Func<TApi, Task<ApiResponse<object>>> invokeAsyncActionWithHttpInfo);
    }
}
