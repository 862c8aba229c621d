/*
 * Reports the name of the user the current process runs under.
 */
using System;

namespace Talbevia.Reports.Util
{
    public class GetSystemUserNameService : IGetSystemUserName
    {
        public string SystemUserName => Environment.UserName;
    }
}
