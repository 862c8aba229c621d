// Stand-in for COM's late binding (IDispatch): how a call by name with positional and named arguments reaches one of the model's methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ExcelHost
{
    /// <summary>
    /// Picks the overload that takes the arguments (an omitted optional parameter gets its default,
    /// or <see cref="Missing.Value"/> when it is an object) and converts each argument to its
    /// parameter's type the way a VARIANT would be (numbers to enums and other numbers, and so on).
    /// </summary>
    public static class MethodBinding
    {
        public static bool TryBind(IReadOnlyList<MethodInfo> candidates, object[] args, string[] names, out MethodInfo method, out object[] bound)
        {
            names = names ?? new string[0];
            var positional = args.Length - names.Length;
            foreach (var candidate in candidates.OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1).ThenBy(m => m.GetParameters().Length))
            {
                var parameters = candidate.GetParameters();
                if (parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false)
                    && names.Length == 0 && positional >= parameters.Length - 1)
                {
                    var fixedCount = parameters.Length - 1;
                    var rest = args.Skip(fixedCount).ToArray();
                    var elementType = parameters[fixedCount].ParameterType.GetElementType();
                    var array = Array.CreateInstance(elementType, rest.Length);
                    for (var i = 0; i < rest.Length; i++)
                    {
                        array.SetValue(ConvertArgument(rest[i], elementType), i);
                    }

                    method = candidate;
                    bound = args.Take(fixedCount).Select((v, i) => ConvertArgument(v, parameters[i].ParameterType)).Concat(new object[] { array }).ToArray();
                    return true;
                }

                if (positional > parameters.Length)
                {
                    continue;
                }

                var values = new object[parameters.Length];
                var given = new bool[parameters.Length];
                for (var i = 0; i < positional; i++)
                {
                    values[i] = args[i];
                    given[i] = true;
                }

                var ok = true;
                for (var n = 0; n < names.Length && ok; n++)
                {
                    var index = Array.FindIndex(parameters, p => string.Equals(p.Name, names[n], StringComparison.OrdinalIgnoreCase));
                    ok = index >= 0 && !given[index];
                    if (ok)
                    {
                        values[index] = args[positional + n];
                        given[index] = true;
                    }
                }

                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    if (!given[i])
                    {
                        ok = parameters[i].IsOptional;
                        values[i] = parameters[i].HasDefaultValue && parameters[i].DefaultValue != DBNull.Value
                            ? parameters[i].DefaultValue
                            : parameters[i].ParameterType == typeof(object) ? Missing.Value : null;
                    }

                    if (ok && !CanConvert(values[i], parameters[i].ParameterType))
                    {
                        ok = false;
                    }
                }

                if (ok)
                {
                    method = candidate;
                    bound = values.Select((v, i) => ConvertArgument(v, parameters[i].ParameterType)).ToArray();
                    return true;
                }
            }

            method = null;
            bound = null;
            return false;
        }

        public static object ConvertArgument(object value, Type type)
        {
            value = HostObject.Unview(value);
            if (type == typeof(void))
            {
                return value;
            }

            if (type == typeof(object))
            {
                // Reflection would take Missing for "use the default", which a required parameter hasn't: an omitted argument arrives as null.
                return value is Missing ? null : value;
            }

            if (type.IsByRef)
            {
                type = type.GetElementType();
            }

            if (value == null || value is Missing)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return Enum.ToObject(underlying, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }

            if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal) || underlying == typeof(string) || underlying == typeof(DateTime)))
            {
                return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }

            return value;
        }

        private static bool CanConvert(object value, Type type)
        {
            value = HostObject.Unview(value);
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }

            if (value == null || value is Missing || type == typeof(object) || type.IsInstanceOfType(value))
            {
                return true;
            }

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return value is IConvertible && !(value is string);
            }

            if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal) || underlying == typeof(string) || underlying == typeof(DateTime)))
            {
                try
                {
                    Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
