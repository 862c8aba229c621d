/*
 * Expands a range string into entity range items, pairing each item with the string the value
 * selector produces for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Talbevia.Reports.Ranges;

namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface IExpandEntityRangeToDescriptionSequenceBase< TEntity >
{
Task< IEnumerable< ( RangeItem< TEntity > Item , string Result ) > > ComputeAsync( string range , Func< TEntity , string > valueSelector );
}
}
