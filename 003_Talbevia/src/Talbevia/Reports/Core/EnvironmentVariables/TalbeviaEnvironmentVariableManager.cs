using System;

namespace Talbevia.Reports.Core.EnvironmentVariables
{
    public class TalbeviaEnvironmentVariableManager : ITalbeviaEnvironmentVariableManager
    {
        private readonly IGetEnvironmentVariables _getEnvironmentVariables;

        public TalbeviaEnvironmentVariableManager(IGetEnvironmentVariables getEnvironmentVariables)
        {
            _getEnvironmentVariables = getEnvironmentVariables;
        }

        public string Find(string name)
        {
            // The environment is read on every call, so a value set after startup is seen.
            if (!_getEnvironmentVariables.Get().TryGetValue(name, out var value))
                return null;

            // Not trimmed: a value such as a password may carry meaningful spaces.
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public bool? FindBool(string name)
        {
            var value = Find(name)?.Trim();
            if (string.IsNullOrEmpty(value))
                return null;

            if (bool.TryParse(value, out var result))
                return result;

            if (value == "1" || value.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return true;

            if (value == "0" || value.Equals("no", StringComparison.OrdinalIgnoreCase))
                return false;

            return null;
        }
    }
}
