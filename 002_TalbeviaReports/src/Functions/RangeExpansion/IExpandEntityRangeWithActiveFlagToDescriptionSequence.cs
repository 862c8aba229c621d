/*
 * Expands a range string into descriptions for entities that carry an active flag, with inactive
 * entities included or excluded by the handling option.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Talbevia.Reports.Data;

namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface IExpandEntityRangeWithActiveFlagToDescriptionSequence< TEntity > where TEntity : IEntityWithActiveFlag
{
Task< IEnumerable< string > > ExpandAsync( string range , InactiveEntityHandling inactiveValueHandling , Func< TEntity , string > getDescription );
}
}
