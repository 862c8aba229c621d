/*
 * Picks a drilldown formatter by closing the generic formatter interface over the given entity
 * type and resolving that closed service from the shared container.
 */
using Autofac;
using System.Net.Http;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    public class DrilldownFormatterFactory : IDrilldownFormatterFactory
    {
        public IDrilldownFormatter GetFormatter(System.Type drillableEntityType)
        {
            return Common.Container.Resolve(typeof(IDrilldownFormatter<>).MakeGenericType(drillableEntityType)) as IDrilldownFormatter;
        }
    }
}
