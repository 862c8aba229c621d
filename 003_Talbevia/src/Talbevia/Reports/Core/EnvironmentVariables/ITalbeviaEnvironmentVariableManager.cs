namespace Talbevia.Reports.Core.EnvironmentVariables
{
    public interface ITalbeviaEnvironmentVariableManager
    {
        /// <summary>
        /// Returns the variable's value unchanged, or null when it is absent or empty.
        /// </summary>
        string Find(string name);

        /// <summary>
        /// Reads "true"/"false", "1"/"0" and "yes"/"no" (any case); null when the variable is
        /// absent, empty or holds anything else.
        /// </summary>
        bool? FindBool(string name);
    }
}
