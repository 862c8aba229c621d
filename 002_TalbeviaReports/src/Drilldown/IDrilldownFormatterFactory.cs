/*
 * Returns a drilldown formatter chosen by the given entity Type.
 */
using System;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownFormatterFactory
{
IDrilldownFormatter GetFormatter( Type drillableEntityType );
}
}
