/*
 * Turns the text on Excel function registrations into localized strings, using the text already in
 * each attribute as the resource key.
 */
namespace Talbevia.NX.Tools.Functions.Registration
{
    using System.Collections.Generic;
    using ExcelDna.Registration;
    using Reports.Core;
    using Reports.Core.Properties;

    internal static class FunctionRegistrationExtensions
    {
        /// <summary>
        /// Runs lazily through yield, so no attribute changes until the returned sequence is
        /// enumerated. Each function is changed in place and then passed on, and enumerating the
        /// sequence again repeats the lookups on the same objects, whose text is by then the
        /// looked-up value. Null or empty descriptions and argument names are left as they are, so
        /// they are never used as keys.
        /// </summary>
        public static IEnumerable<ExcelFunctionRegistration> LocalizeFunctions(
            this IEnumerable<ExcelFunctionRegistration> functions)
        {
            foreach (var function in functions)
            {
                if (!string.IsNullOrEmpty(function.FunctionAttribute.Description))
                {
                    function.FunctionAttribute.Description =
                        ResourceManagerHelper.GetResource(Resources.ResourceManager,
                            function.FunctionAttribute.Description);
                }

                // Argument names and descriptions are looked up separately, so one can be
                // localized while the other stays empty.
                foreach (var parameter in function.ParameterRegistrations)
                {
                    if (!string.IsNullOrEmpty(parameter.ArgumentAttribute.Name))
                    {
                        parameter.ArgumentAttribute.Name =
                            ResourceManagerHelper.GetResource(Resources.ResourceManager,
                                parameter.ArgumentAttribute.Name);
                    }

                    if (!string.IsNullOrEmpty(parameter.ArgumentAttribute.Description))
                    {
                        parameter.ArgumentAttribute.Description =
                            ResourceManagerHelper.GetResource(Resources.ResourceManager,
                                parameter.ArgumentAttribute.Description);
                    }
                }

                yield return function;
            }
        }
    }
}
