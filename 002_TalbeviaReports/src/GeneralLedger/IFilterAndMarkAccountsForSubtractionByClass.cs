/*
 * Filters account range items by account class items, marking accounts for subtraction where
 * needed, and returns the resulting sequence.
 */
using System.Collections.Generic;

using Talbevia.Reports.Data;
using Talbevia.Reports.Ranges;

namespace Talbevia.Reports.GeneralLedger
{
public interface IFilterAndMarkAccountsForSubtractionByClass
{
IEnumerable< RangeItem< Account > > FilterAndMarkForSubtractionIfNeeded( IEnumerable< RangeItem< Account > > accounts , IEnumerable< RangeItem< AccountClass > > accountClasses );
}
}
