using System.Linq;
using System.Text;

namespace Talbevia.Reports.Core.Filesystem
{
    public class SanitizeFilenameService : ISanitizeFilename
    {
        /// <summary>
        /// The characters Windows forbids in a file name. The list is fixed rather than taken from
        /// Path.GetInvalidFileNameChars, which differs per platform, so the same name always gives
        /// the same result.
        /// </summary>
        private static readonly char[] _invalidFileNameCharacters =
            Enumerable.Range(0, 32).Select(code => (char)code)
                .Concat(new[] { '"', '<', '>', '|', ':', '*', '?', '\\', '/' })
                .ToArray();

        public string Sanitize(string filename)
        {
            return MakeValidFileName(filename);
        }

        /// <summary>
        /// Replaces every forbidden character with "_", e.g. "a/b:c" gives "a_b_c". Null stays
        /// null.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            if (name == null)
            {
                return null;
            }

            var builder = new StringBuilder(name.Length);

            foreach (var character in name)
            {
                builder.Append(_invalidFileNameCharacters.Contains(character) ? '_' : character);
            }

            return builder.ToString();
        }
    }
}
