using System.Collections.Generic;

namespace Talbevia.Reports.Inquiry
{
    public class GIFilterColumnRestriction : IGIFilterColumnRestriction
    {
        public GIFilterColumnRestriction(string columnName, IEnumerable<string> criteria)
        {
            ColumnName = columnName;
            Criteria = criteria;
        }

        public string ColumnName { get; }

        public IEnumerable<string> Criteria { get; }
    }
}
