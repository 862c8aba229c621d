/*
 * Two steps for ExcelDna function registrations, each returning the sequence with its entries
 * changed in place. LocalizeFunctions treats the description, category, parameter names and
 * parameter descriptions as resource keys and replaces each with its resource text, and
 * ProcessOptionalParameters marks parameters carrying ExcelOptionalArgumentAttribute. Both are
 * lazy, so nothing changes until the result is enumerated. When both run, optional marking must
 * follow localization, or the bracketed name would be looked up as a key.
 */
using Talbevia.Reports.Properties;
using ExcelDna.Registration;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Functions.Registration
{
    static class FunctionRegistrationExtensions
    {
        public static IEnumerable<ExcelFunctionRegistration> LocalizeFunctions(this IEnumerable<ExcelFunctionRegistration> functions)
        {
            foreach (var f in functions)
            {
                f.FunctionAttribute.Description = Resources.ResourceManager.GetString(f.FunctionAttribute.Description);
                // The category resource text is used as a format string with a fixed name as
                // argument {0}; a missing category resource gives an empty category instead of a
                // null format.
                f.FunctionAttribute.Category = string.Format(Resources.ResourceManager.GetString(f.FunctionAttribute.Category) ?? "", "VALNEVIK Advanced");

                foreach (var p in f.ParameterRegistrations)
                {
                    p.ArgumentAttribute.Name = Resources.ResourceManager.GetString(p.ArgumentAttribute.Name);
                    p.ArgumentAttribute.Description = Resources.ResourceManager.GetString(p.ArgumentAttribute.Description);
                }
                yield return f;
            }
        }

        public static IEnumerable<ExcelFunctionRegistration> ProcessOptionalParameters(this IEnumerable<ExcelFunctionRegistration> functions)
        {
            return functions.Select(f =>
            {
                f.ParameterRegistrations.ForEach(p =>
                {
                    if (p.ArgumentAttribute is ExcelOptionalArgumentAttribute)
                    {
                        p.ArgumentAttribute.Name = "[" + p.ArgumentAttribute.Name + "]";
                        p.ArgumentAttribute.Description = $"{Resources.FunctionArgumentOptional} {p.ArgumentAttribute.Description}";
                    }
                });
                return f;
            });
        }
    }
}
