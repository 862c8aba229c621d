// Stand-in for Excel-DNA's ExcelParameterRegistration, written from the add-in's calls.
using System;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    /// <summary>
    /// One parameter of a function being registered. <see cref="ArgumentAttribute"/> is the
    /// parameter's own attribute instance (so a subclass such as the add-in's optional-argument
    /// attribute stays recognizable), or a new one when the parameter has none.
    /// </summary>
    public class ExcelParameterRegistration
    {
        public ExcelParameterRegistration(ExcelArgumentAttribute argumentAttribute)
        {
            ArgumentAttribute = argumentAttribute ?? throw new ArgumentNullException(nameof(argumentAttribute));
        }

        public ExcelArgumentAttribute ArgumentAttribute { get; }
    }
}
