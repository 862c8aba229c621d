/*
 * Turns a sequence of two-dimensional object arrays, each holding columns and criteria, into
 * column restrictions.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Inquiry
{
    public interface IGIFilterFunctionArgumentsPreprocessor
    {
        IEnumerable<IGIFilterColumnRestriction> ParseToRestrictions(IEnumerable<object[,]> columnsAndCriteria);
    }
}
