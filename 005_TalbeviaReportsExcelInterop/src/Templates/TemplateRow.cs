/*
 * Lets template parsing read and write a row's cells by column name. The indexer maps a name to a
 * public property of the concrete row type when one exists and converts the incoming cell value to
 * that property's type; otherwise it keeps the value in CustomColumns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    /// <summary>
    /// Represents a row in the spreadsheet, such as header, row or body.
    /// </summary>
    public abstract class TemplateRow
    {
        public Dictionary<string, object> CustomColumns { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Names are matched case-sensitively against public instance properties; a name with no
        /// property and no custom entry reads as null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                var property = GetType().GetProperty(name);
                if (property == null)
                {
                    CustomColumns.TryGetValue(name, out var value);
                    return value;
                }
                else
                {
                    return property.GetValue(this, null);
                }
            }
            set
            {
                var property = GetType().GetProperty(name);

                if (property == null)
                {
                    // Custom values are stored unconverted and replace any earlier value under the
                    // same name.
                    CustomColumns[name] = value;
                }
                else
                {
                    // A null value skips every conversion and the nullable check below, and it is
                    // passed to SetValue as it is.
                    object typedValue = null;

                    if (value != null)
                    {
                        Type conversionType;
                        // For a value type, the target is the underlying type of Nullable<T>, so
                        // int? converts to int; reference types convert to their own type.
                        if (property.PropertyType.IsValueType)
                        {
                            // property needs to be nullable, otherwise it will not pass NULL or empty value
                            conversionType = Nullable.GetUnderlyingType(property.PropertyType);

                            if (conversionType == null)
                            {
                                throw new ArgumentException("Property " + property.Name + " is not nullable. Every property in the template row needs to be nullable.");
                            }
                        }
                        else
                        {
                            conversionType = property.PropertyType;
                        }

                        // DateTime and bool bypass Convert.ChangeType, and any input type other
                        // than the ones handled below is refused with ArgumentException.
                        if (conversionType == typeof(DateTime))
                        {
                            // sometimes we get OLE decimal types here already

                            if (value is double doubleValue)
                            {
                                // The whole part counts days and the fraction is the time of day,
                                // so a fraction of 0.5 adds twelve hours.
                                typedValue = DateTime.FromOADate(doubleValue);
                            }
                            else
                            {
                                if (value is string stringValue)
                                {
                                    // A string that does not parse gives null; parsing uses the
                                    // current culture.
                                    if (DateTime.TryParse(stringValue, out var dateTime))
                                    {
                                        typedValue = dateTime;
                                    }
                                }
                                else
                                {
                                    throw new ArgumentException("DateTime should be assigned from a double (OADate) or string value");
                                }
                            }
                        }
                        else if (conversionType == typeof(bool))
                        {
                            if (value is string stringValue)
                            {
                                // The comparison against the resource texts is exact and
                                // case-sensitive, so text that differs in case or spacing leaves
                                // the property null.
                                if (stringValue == Resources.TemplateBoolYes)
                                {
                                    typedValue = true;
                                }
                                else if (stringValue == Resources.TemplateBoolNo)
                                {
                                    typedValue = false;
                                }
                                else
                                {
                                    typedValue = null;
                                }
                            }
                            else
                            {
                                throw new ArgumentException("Boolean should be assigned from a string value");
                            }
                        }
                        else
                        {
                            // we have to make sure we assign the right data type to the property, otherwise it will throw an exception
                            typedValue = Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
                        }
                    }

                    // Other types were converted above with the invariant culture, so "1.5"
                    // becomes decimal 1.5 under any UI culture and double 3.0 becomes int 3, while
                    // text that does not parse throws before this point.
                    property.SetValue(this, typedValue);
                }
            }
        }
    }
}
