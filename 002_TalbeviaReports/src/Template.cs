using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Util.Collections;
using System.Reflection;
using Talbevia.Reports.Util.Validation;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Range = Microsoft.Office.Interop.Excel.Range;
using Talbevia.Reports.Extensions;
using Talbevia.Reports.Util.Diagnostics;
using System.Globalization;
using Talbevia.Reports.Util.Types;
using Mouse = Talbevia.Reports.Util.Mouse;
using CultureInfo = System.Globalization.CultureInfo;
using Empty = Talbevia.Reports.Util.Data.Empty;

namespace Talbevia.Reports
{
    /// <summary>
    /// Represents type of data used for populating this template.
    /// Templates are used for data export.
    /// </summary>
    public class TemplateData<THeader, TDetail>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateData"/> class.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="detail">The detail.</param>
        public TemplateData(THeader header, List<TDetail> detail) {
            Header = header;
            Detail = detail;
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public THeader Header { get; private set; }
        /// <summary>
        /// Gets the detail.
        /// </summary>
        /// <value>
        /// The detail.
        /// </value>
        public List<TDetail> Detail { get; private set; }
    }

    /// <summary>
    /// Defines row for import templates that do not require header
    /// </summary>
    internal abstract class Template<TDetail> : Template<UndefinedTemplateRow, TDetail>
        where TDetail : TemplateRow, new()
    {
        public Template(Worksheet activeWS) : base(activeWS) { }
    }

    /// <summary>
    /// Sealed - to be used only for declaring the template type that does not have any fields of its own
    /// </summary>
    internal sealed class UndefinedTemplateRow : TemplateRow
    {
        public UndefinedTemplateRow() { }
    }
    

    /// <summary>
    /// Field attached to a property. Allows specifying template of the entire UI from properties in TemplateRow class
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class TemplateFieldAttribute : Attribute
    {
        public bool Required { get; set; } = true;
        public int Width { get; set; } = 10;
        public string Formula;
        public TemplateFieldAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
        public string Format { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public int MergeColumns { get; set; }
        public string[] ValidationValues { get; set; }
        public string LabelTooltipLocalizedTextKey { get; set; } // key to localized text resource, see Resources\Localization\* for our resource files.
        
        /// <summary>
        /// Do not set in code, this property is populated from TemplateRow.AttachTemplateAttributes
        /// </summary>
        /// <value>
        /// The attached property.
        /// </value>
        public PropertyInfo AttachedProperty { get; set; }

    }

    /// <summary>
    /// Helpers for collecting template validation errors.
    /// </summary>
    internal static class TemplateValidationErrorListExtensions
    {
        public static void AddValidationError(this ICollection<TemplateValidationError> errors, string message)
        {
            errors.Add(new TemplateValidationError(message));
        }

        public static void AddValidationError(this ICollection<TemplateValidationError> errors, string format, params object[] args)
        {
            AddValidationError(errors, string.Format(format, args));
        }
    }

    /// <summary>
    /// Base class for a single row of a template. Values are accessed by column name; names that
    /// do not match a property are stored in <see cref="CustomColumns"/>.
    /// </summary>
    public abstract class TemplateRow
    {
        public object this[string name]
        {
            get
            {
                // Looked up by exact property name on the runtime type, so a column name that
                // differs only in case from a property lands in CustomColumns instead of the
                // property.
                PropertyInfo property = GetType().GetProperty(name);
                if (property == null)
                {
                    object customValue;
                    if (CustomColumns.TryGetValue(name, out customValue))
                    {
                        return customValue;
                    }
                    // An unknown name that was never assigned reads as null rather than throwing,
                    // so callers cannot tell a missing column from an empty one.
                    return null;
                }
                return property.GetValue(this, null);
            }
            set
            {
                PropertyInfo property = GetType().GetProperty(name);
                if (property == null)
                {
                    // Names with no matching property are kept as-is; assigning null here stores a
                    // null entry rather than removing the key.
                    CustomColumns[name] = value;
                    return;
                }

                // A null value skips all conversion and clears the property, which is why every
                // value-type property must be nullable.
                object convertedValue = null;
                if (value != null)
                {
                    Type targetType;
                    if (property.PropertyType.IsValueType)
                    {
                        // For a value type only Nullable<T> is accepted; a plain int or DateTime
                        // property throws on the first non-null assignment.
                        targetType = Nullable.GetUnderlyingType(property.PropertyType);
                        if (targetType == null)
                        {
                            throw new ArgumentException("Property " + property.Name + " is not nullable. Every property in the template row needs to be nullable.");
                        }
                    }
                    else
                    {
                        targetType = property.PropertyType;
                    }

                    if (targetType == typeof(DateTime))
                    {
                        // Excel hands dates back as OLE Automation doubles, e.g. 45000.5 becomes
                        // noon of that day.
                        if (value is double oaDate)
                        {
                            convertedValue = DateTime.FromOADate(oaDate);
                        }
                        else if (value is string dateText)
                        {
                            DateTime parsedDate;
                            // A string that does not parse as a date is rejected.
                            if (!DateTime.TryParse(dateText, out parsedDate))
                            {
                                throw new ArgumentException("Value '" + dateText + "' of property " + property.Name + " is not a valid date");
                            }
                            convertedValue = parsedDate;
                        }
                        else
                        {
                            throw new ArgumentException("DateTime should be assigned from a double (OADate) or string value");
                        }
                    }
                    else if (targetType == typeof(bool))
                    {
                        if (value is string boolText)
                        {
                            // Only the exact localized yes/no texts are recognised; any other
                            // text, including different casing, clears the property to null.
                            if (boolText == Properties.Resources.TemplateBoolYes)
                            {
                                convertedValue = true;
                            }
                            else if (boolText == Properties.Resources.TemplateBoolNo)
                            {
                                convertedValue = false;
                            }
                            else
                            {
                                convertedValue = null;
                            }
                        }
                        else
                        {
                            // A bool coming from Excel as a native TRUE/FALSE value is rejected
                            // here, since only strings are accepted.
                            throw new ArgumentException("Boolean should be assigned from a string value");
                        }
                    }
                    else
                    {
                        // Uses the current culture for string conversion, so "1,5" converts to a
                        // decimal differently depending on the user's regional settings; an
                        // unconvertible value throws.
                        convertedValue = Convert.ChangeType(value, targetType);
                    }
                }
                property.SetValue(this, convertedValue);
            }
        }

        /// <summary>
        /// Has a public setter, so it may be replaced with null, after which the indexer fails for
        /// unknown names.
        /// </summary>
        public Dictionary<string, object> CustomColumns { get; set; } = new Dictionary<string, object>();

        protected TemplateRow() { }
    }
}
