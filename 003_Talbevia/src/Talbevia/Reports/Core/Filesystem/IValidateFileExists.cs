using System;

namespace Talbevia.Reports.Core.Filesystem
{
    public interface IValidateFileExists
    {
        /// <summary>
        /// Throws the exception made by the factory, which gets the path, when a file already
        /// exists there.
        /// </summary>
        void ValidateDoesNotExist(string path, Func<string, Exception> exceptionFactory);
    }
}
