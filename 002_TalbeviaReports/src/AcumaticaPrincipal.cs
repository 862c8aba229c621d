/*
 * Carries the tokens from a bearer token response together with an absolute UTC expiry time.
 */
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports
{
    public class AcumaticaPrincipal
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public System.DateTime ExpiresAt { get; set; }

        public AcumaticaPrincipal() { }

        public AcumaticaPrincipal(BearerToken bearerToken)
        {
            AccessToken = bearerToken.AccessToken;
            RefreshToken = bearerToken.RefreshToken;
            // The relative seconds count becomes an absolute UTC instant at construction; for
            // example, ExpiresIn 3600 gives now plus one hour.
            ExpiresAt = System.DateTime.UtcNow.AddSeconds(bearerToken.ExpiresIn);
        }
    }
}
