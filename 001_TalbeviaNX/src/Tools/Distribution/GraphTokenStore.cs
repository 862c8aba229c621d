/*
 * Keeps the most recent Graph access token together with the requirement it was stored for; each
 * Set overwrites both.
 */
namespace Talbevia.NX.Tools.Distribution;

public class GraphTokenStore : IGraphTokenStore
{
    private MicrosoftGraphAccessTokenRequirement? _requirement;
    private string _token;

    public void Set(MicrosoftGraphAccessTokenRequirement requirement, string microsoftGraphAccessToken)
    {
        _requirement = requirement;
        _token = microsoftGraphAccessToken;
    }

    public string GetByRequirement(MicrosoftGraphAccessTokenRequirement requirement)
    {
        // Returns null when nothing has been stored (the nullable requirement is still null) or
        // when the token was stored for a different requirement.
        if (_requirement != requirement)
        {
            return null;
        }

        return _token;
    }

    public string Get()
    {
        // With no token stored, throws with 'Unknown' as the mail sending option.
        if (_token == null)
        {
            throw new MicrosoftGraphAccessTokenRequiredException("Unknown");
        }

        return _token;
    }
}
