using System;
using System.Collections;
using System.Collections.Generic;

namespace Talbevia.Reports.Core.EnvironmentVariables
{
    public class GetEnvironmentVariables : IGetEnvironmentVariables
    {
        public IReadOnlyDictionary<string, string> Get()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables())
            {
                // On a case-sensitive platform two names may differ only in case; the last one
                // read wins.
                result[(string)entry.Key] = (string)entry.Value;
            }

            return result;
        }
    }
}
