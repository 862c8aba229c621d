using System;
using System.Reflection;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    /// <summary>
    /// In every <see cref="TemplateRow"/>, each field needs to be annotated with this attribute.
    /// Template parsing logic depends on these settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TemplateFieldAttribute : Attribute
    {
        /// <summary>
        /// Name is the key for both custom-column lookup and validation messages, so it should
        /// match what the template shows.
        /// </summary>
        public TemplateFieldAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of the column. Can be used to assign values to <see cref="TemplateRow.CustomColumns"/>.
        /// Also used in validation.
        /// </summary>
        public string Name { get; private set; }

        public string Format { get; set; }
        /// <summary>
        /// Fields are mandatory unless marked otherwise, and get a default width of 10.
        /// </summary>
        public bool Required { get; set; } = true;
        public int Width { get; set; } = 10;

        /// <summary>
        /// Overrides the default row value that is set when parsing the spreadsheet.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Overrides the default column index that is set when parsing the spreadsheet.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// How many additional columns to merge with <see cref="Column"/> with a formula
        /// that fakes a multi-column list. If set to 0, no columns will be merged.
        /// </summary>
        public int MergeColumns { get; set; }
        /// <summary>
        /// When set, the cell is meant to accept only these values.
        /// </summary>
        public string[] ValidationValues { get; set; }

        /// <summary>
        /// A formula (not a FormulaLocal because it has to be available before changing UI thread culture) which should be used in the template.
        /// </summary>
        public string Formula;

        /// <summary>
        /// Key for localized tooltip of the label of this column/cell.
        /// </summary>
        public string LabelTooltipLocalizedTextKey { get; set; }

        /// <summary>
        /// This property is assigned to the property by name which does not require any aggregation.
        /// </summary>
        public PropertyInfo AttachedProperty { get; set; }
    }
}
