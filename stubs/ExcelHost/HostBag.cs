// Stand-in for Excel's small formatting and settings objects (Font, Interior, Borders, Protection, Validation, RTD...): their properties kept as set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelHost
{
    /// <summary>
    /// An object whose properties hold what was last set (a property never set reads as its type's
    /// default); methods the host names with <see cref="OnCall"/> run its action, others are not
    /// served. Enough for the formatting a sheet keeps but does not compute with.
    /// </summary>
    public class HostBag : HostObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Func<object[], object>> _calls = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

        protected HostBag(Type[] interfaces)
        {
            ModelInterfaces = interfaces;
        }

        public static HostBag New(params Type[] interfaces) => Create<HostBag>(interfaces, new object[] { interfaces });

        /// <summary>The interfaces the bag serves.</summary>
        public Type[] ModelInterfaces { get; }

        public IReadOnlyDictionary<string, object> Values => _values;

        public object Get(string name) => _values.TryGetValue(name, out var value) ? value : null;

        public HostBag Set(string name, object value)
        {
            _values[name] = value;
            return this;
        }

        public HostBag OnCall(string name, Action action) => OnCall(name, _ =>
        {
            action();
            return null;
        });

        public HostBag OnCall(string name, Func<object[], object> call)
        {
            _calls[name] = call;
            return this;
        }

        protected override bool TryServeUnknown(string name, object[] arguments, Type returnType, out object result)
        {
            result = null;
            if (_calls.TryGetValue(name, out var call))
            {
                result = call(arguments);
                return true;
            }

            if (name.StartsWith("get_", StringComparison.Ordinal) && arguments.Length == 0)
            {
                if (!_values.TryGetValue(name.Substring(4), out result))
                {
                    result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                }

                return true;
            }

            if (name.StartsWith("set_", StringComparison.Ordinal) && arguments.Length == 1)
            {
                _values[name.Substring(4)] = arguments[0];
                return true;
            }

            return false;
        }
    }
}
