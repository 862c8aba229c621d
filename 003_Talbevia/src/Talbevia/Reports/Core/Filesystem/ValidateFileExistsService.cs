using System;

namespace Talbevia.Reports.Core.Filesystem
{
    public class ValidateFileExistsService : IValidateFileExists
    {
        private readonly IDoesFileExist _doesFileExist;

        public ValidateFileExistsService(IDoesFileExist doesFileExist)
        {
            _doesFileExist = doesFileExist;
        }

        public void ValidateDoesNotExist(string path, Func<string, Exception> exceptionFactory)
        {
            if (_doesFileExist.DoesExist(path))
            {
                throw exceptionFactory(path);
            }
        }
    }
}
