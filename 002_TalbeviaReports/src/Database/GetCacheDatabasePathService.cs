using System;
using System.IO;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Database
{
    /// <summary>
    /// Each connection has its own cache database, named by the connection's identifier (already a
    /// valid file name), in the user's local application data.
    /// </summary>
    public class GetCacheDatabasePathService : IGetCacheDatabasePath
    {
        private readonly IAcumaticaConnection _connection;

        public GetCacheDatabasePathService(IAcumaticaConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The folder is created when missing, so the database can be created in it.
        /// </summary>
        public string CacheDatabasePath
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talbevia", "Talbevia Reports", "Cache");
                Directory.CreateDirectory(folder);

                return Path.Combine(folder, _connection.Identifier + ".db");
            }
        }
    }
}
