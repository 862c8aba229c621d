using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Talbevia.Reports.Core.Util.Hashing
{
    /// <summary>
    /// SHA-256 over the values, each preceded by its length, so ("ab", "c") and ("a", "bc") give
    /// different hashes. The result is lowercase hexadecimal and the same in every process.
    /// </summary>
    public class GetLowCollisionHashService : IGetLowCollisionHash
    {
        public string GetLowCollisionHash(IEnumerable<string> values)
        {
            var builder = new StringBuilder();

            foreach (var value in values)
            {
                // Null is written as -1 so that it differs from the empty string.
                builder.Append(value?.Length ?? -1).Append(':').Append(value).Append(';');
            }

            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()));

                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
