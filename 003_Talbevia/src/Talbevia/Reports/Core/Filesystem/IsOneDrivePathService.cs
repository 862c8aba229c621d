using System;
using System.IO;
using System.Linq;

namespace Talbevia.Reports.Core.Filesystem
{
    public class IsOneDrivePathService : IIsOneDrivePath
    {
        /// <summary>
        /// The OneDrive client publishes its synchronised folders in these variables: the first
        /// for whichever account is primary, the others per account type.
        /// </summary>
        private static readonly string[] _oneDriveFolderVariableNames = { "OneDrive", "OneDriveCommercial", "OneDriveConsumer" };

        public bool IsOneDrivePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // Excel reports files opened from OneDrive under their web address: d.docs.live.net
            // for personal accounts, <tenant>-my.sharepoint.com for work accounts.
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return uri.Host.Equals("d.docs.live.net", StringComparison.OrdinalIgnoreCase) ||
                       uri.Host.EndsWith("-my.sharepoint.com", StringComparison.OrdinalIgnoreCase);
            }

            var fullPath = TryGetFullPath(path);
            if (fullPath == null)
            {
                return false;
            }

            return _oneDriveFolderVariableNames
                .Select(Environment.GetEnvironmentVariable)
                .Where(folder => !string.IsNullOrWhiteSpace(folder))
                .Select(TryGetFullPath)
                .Where(folder => folder != null)
                .Any(folder => IsInsideFolder(fullPath, folder));
        }

        private static bool IsInsideFolder(string fullPath, string folder)
        {
            var folderWithSeparator = folder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? folder
                : folder + Path.DirectorySeparatorChar;

            // Windows paths are case-insensitive, and the separator keeps "C:\OneDrive2" out of
            // "C:\OneDrive".
            return fullPath.StartsWith(folderWithSeparator, StringComparison.OrdinalIgnoreCase);
        }

        private static string TryGetFullPath(string path)
        {
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception exception) when (exception is ArgumentException || exception is NotSupportedException || exception is PathTooLongException || exception is System.Security.SecurityException)
            {
                return null;
            }
        }
    }
}
