/*
 * Holds a suggested argument text plus an optional description, which defaults to null.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    public class PotentialArgumentValue : IPotentialArgumentValue
    {
        public PotentialArgumentValue(string value, string additionalDescription = null)
        {
            Value = value;
            AdditionalDescription = additionalDescription;
        }

        public string Value { get; }
        public string AdditionalDescription { get; }
    }
}
