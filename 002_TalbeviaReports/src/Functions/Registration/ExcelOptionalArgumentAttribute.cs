using ExcelDna.Integration;

namespace Talbevia.Reports.Functions.Registration
{
    /// <summary>
    /// Used to mark a parameter in an exposed function's signature
    /// to be optional.
    /// </summary>
    public class ExcelOptionalArgumentAttribute : ExcelArgumentAttribute
    {
        public ExcelOptionalArgumentAttribute()
        { }

        /// <param name="description">The user friendly description of this parameter, displayed by
        ///  Excel when the function is being written.</param>
        public ExcelOptionalArgumentAttribute(string description) : base(description)
        { }
    }
}
