/*
 * Pairs one column name with the criteria strings that restrict it.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Inquiry
{
    public interface IGIFilterColumnRestriction
    {
        string ColumnName { get; }
        IEnumerable<string> Criteria { get; }
    }
}
