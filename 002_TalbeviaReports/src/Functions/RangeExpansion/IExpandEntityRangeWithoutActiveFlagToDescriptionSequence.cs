/*
 * Expands a range string into descriptions through a selector, for entities with no active-flag
 * constraint.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface IExpandEntityRangeWithoutActiveFlagToDescriptionSequence< TEntity >
{
Task< IEnumerable< string > > ExpandAsync( string range , Func< TEntity , string > valueSelector );
}
}
