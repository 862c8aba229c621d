/*
 * Two report functions read the first stored last-refresh record of the current connection: one
 * returns the user name that refreshed it, the other the time of that refresh. Both throw a
 * TalbeviaException naming the connection when no record exists or the needed field is empty, so a
 * connection that was never refreshed shows up as an error rather than a blank value.
 */
using Talbevia.Reports.Database;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Functions.Audit
{
    public class LastRefreshByFunctionComputer : ILastRefreshByFunctionComputer
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IConnectionDatabaseReader _connectionDatabaseReader;

        public LastRefreshByFunctionComputer(IAcumaticaConnection connection, IConnectionDatabaseReader connectionDatabaseReader)
        {
            _connection = connection;
            _connectionDatabaseReader = connectionDatabaseReader;
        }

        public string Compute()
        {
            // The null-conditional on the next line covers both a missing record and a record
            // whose user name is null; either case leads to the throw below.
            var connectionRefreshInfo = _connectionDatabaseReader.FindFirst<Data.ConnectionLastRefreshInfo>();
            var username = connectionRefreshInfo?.LastRefreshedBy;
            if (username == null)
                throw new TalbeviaException(Resources.ConnectionP0HasNeverBeenRefreshed.Format(_connection.Name));

            return username;
        }
    }

    public class LastRefreshDateFunctionComputer : ILastRefreshDateFunctionComputer
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IConnectionDatabaseReader _connectionDatabaseReader;
        private readonly IUtcToLocal _utcToLocal;

        public LastRefreshDateFunctionComputer(IAcumaticaConnection connection, IConnectionDatabaseReader connectionDatabaseReader,
            IUtcToLocal utcToLocal)
        {
            _connection = connection;
            _connectionDatabaseReader = connectionDatabaseReader;
            _utcToLocal = utcToLocal;
        }

        public double Compute()
        {
            var lastRefreshDate = _connectionDatabaseReader.FindFirst<Data.ConnectionLastRefreshInfo>()?.LastRefreshedUtc;
            if (!lastRefreshDate.HasValue)
                throw new TalbeviaException(Resources.ConnectionP0HasNeverBeenRefreshed.Format(_connection.Name));

            // The stored value is UTC; it is shifted to local time and returned as an OLE
            // Automation date, the double Excel uses for dates, so noon on a day is that day's
            // serial number plus 0.5.
            return _utcToLocal.ToLocal(lastRefreshDate.Value).ToOADate();
        }
    }
}
