/*
 * Offers each loaded connection's name as a suggestion without a description. The connections are
 * fetched on each call, and the projection runs when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    public class GetPotentialConnections : IGetPotentialConnections
    {
        private readonly IGetLoadedConnections _getLoadedConnections;

        public GetPotentialConnections(IGetLoadedConnections getLoadedConnections)
        {
            _getLoadedConnections = getLoadedConnections;
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _getLoadedConnections.GetLoadedConnections()
                .Select(connection => new PotentialArgumentValue(connection.Name, null));
    }
}
