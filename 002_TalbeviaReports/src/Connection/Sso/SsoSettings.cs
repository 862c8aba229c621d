namespace Talbevia.Reports.Connection.Sso
{
    /// <summary>
    /// The OAuth client the add-in signs in as: the connected application the customization project
    /// sets up in every tenant, so its id is sent with "@tenant" appended. The redirect address uses
    /// the add-in's own protocol, which hands the sign-in result to OAuthHandler.exe.
    /// </summary>
    public class SsoSettings : ISsoSettings
    {
        public string ClientId => "reports";

        public string ClientSecret => "reports-secret";

        public string RedirectUri => "talbevia-reports://oauth";
    }
}
