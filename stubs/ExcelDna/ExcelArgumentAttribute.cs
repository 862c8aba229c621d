// Stand-in for Excel-DNA's ExcelArgumentAttribute, written from the add-in's calls.
using System;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Name and description of a worksheet function's parameter. Plain data and not sealed: the
    /// add-in derives its ExcelOptionalArgumentAttribute from it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    public class ExcelArgumentAttribute : Attribute
    {
        public ExcelArgumentAttribute()
        {
        }

        public ExcelArgumentAttribute(string description)
        {
            Description = description;
        }

        /// <summary>The name Excel shows; null means the parameter's name.</summary>
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
