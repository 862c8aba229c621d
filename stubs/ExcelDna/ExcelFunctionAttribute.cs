// Stand-in for Excel-DNA's ExcelFunctionAttribute, written from the add-in's calls.
using System;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Marks a public static method as a worksheet function. Plain data; registration may change
    /// the values in place (the add-in localizes Name/Description/Category).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ExcelFunctionAttribute : Attribute
    {
        public ExcelFunctionAttribute()
        {
        }

        public ExcelFunctionAttribute(string description)
        {
            Description = description;
        }

        /// <summary>The worksheet name; null means the method's name.</summary>
        public string Name { get; set; }

        public string Description { get; set; }

        public string Category { get; set; }

        public string HelpTopic { get; set; }
    }
}
