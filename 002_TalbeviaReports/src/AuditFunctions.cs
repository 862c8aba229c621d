using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using Talbevia.Reports.Functions.Audit;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports
{
    /// <summary>
    /// Who refreshed the named connection last, and when, as the refresh stored it in the
    /// connection's cache database.
    /// </summary>
    public static class AuditFunctions
    {
        [ExcelFunction(
            nameof(Resources.ReturnsDateTimeWhenConnectionLastRefreshedInLocalTimezoneFormatAsDate),
            Name = "LASTREFRESHDATE",
            Category = nameof(Resources.P0AuditFunctions))]
        public static object LastRefreshDate(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => Task.FromResult(Common.GetConnectionScope(ctxt.Connection).Context.Resolve<ILastRefreshDateFunctionComputer>().Compute()));

        [ExcelFunction(
            nameof(Resources.ReturnsUserNameOfLastRefresh),
            Name = "LASTREFRESHBY",
            Category = nameof(Resources.P0AuditFunctions))]
        public static object LastRefreshBy(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => Task.FromResult(Common.GetConnectionScope(ctxt.Connection).Context.Resolve<ILastRefreshByFunctionComputer>().Compute()));
    }
}
