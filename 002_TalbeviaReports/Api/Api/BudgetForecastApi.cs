using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using Talbevia.Reports.Api.Client;
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Api.Api
{
    /// <summary>
    /// Project budget forecasts of the endpoint.
    /// </summary>
    public interface IBudgetForecastApi : IApiAccessor
    {
        /// <summary>
        /// Creates the forecast of the project and revision, or updates it; its lines are matched
        /// by their keys, new ones added. Returns the forecast as saved.
        /// </summary>
        Task<BudgetForecast> BudgetForecastPutEntityAsync(BudgetForecast entity);

        /// <summary>
        /// Starts the update of the project's budget balances from every line of the forecast.
        /// </summary>
        Task BudgetForecastInvokeActionUpdateBudgetBalanceForAllLinesAsync(UpdateBudgetBalanceForAllLines invokeAction);
    }

    public class BudgetForecastApi : IBudgetForecastApi
    {
        public BudgetForecastApi(Configuration configuration)
        {
            Configuration = configuration;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory { get; set; }

        public async Task<BudgetForecast> BudgetForecastPutEntityAsync(BudgetForecast entity)
        {
            var response = await Configuration.ApiClient.CallOperationAsync("BudgetForecastPutEntity", ExceptionFactory,
                "/BudgetForecast", Method.PUT, entity, new Dictionary<string, string>()).ConfigureAwait(false);

            return (BudgetForecast)Configuration.ApiClient.Deserialize(response, typeof(BudgetForecast));
        }

        public async Task BudgetForecastInvokeActionUpdateBudgetBalanceForAllLinesAsync(UpdateBudgetBalanceForAllLines invokeAction)
        {
            await Configuration.ApiClient.CallOperationAsync("BudgetForecastInvokeActionUpdateBudgetBalanceForAllLines", ExceptionFactory,
                "/BudgetForecast/UpdateBudgetBalanceForAllLines", Method.POST, invokeAction, new Dictionary<string, string>()).ConfigureAwait(false);
        }
    }
}
