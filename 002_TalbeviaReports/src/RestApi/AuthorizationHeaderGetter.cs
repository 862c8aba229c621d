using System;
using System.Text;
using Talbevia.Reports.Connection;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.RestApi
{
    public class AuthorizationHeaderGetter : IGetAuthorizationHeader
    {
        private readonly IAcumaticaConnection _connection;

        public AuthorizationHeaderGetter(
            IAcumaticaConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// OAuth connections send the bearer access token, none before sign-in (the connection
        /// editor's check for single sign-on). Otherwise Basic is used, with "username:password"
        /// encoded in Base64.
        /// </summary>
        public string GetAuthorizationHeader()
        {
            if (_connection.UseOAuth)
            {
                return $"Bearer {_connection.Token?.AccessToken}";
            }
            string credentials = $"{_connection.Username}:{_connection.Password}";
            // On .NET Framework, Encoding.Default is the system ANSI code page, so the bytes of
            // non-ASCII credentials depend on the machine.
            return "Basic " + System.Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
        }
    }
}
