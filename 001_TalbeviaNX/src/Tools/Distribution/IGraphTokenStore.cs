namespace Talbevia.NX.Tools.Distribution;

public interface IGraphTokenStore
{
    void Set(MicrosoftGraphAccessTokenRequirement requirement, string microsoftGraphAccessToken);

    /// <summary>
    /// Null unless the stored token was given for this requirement.
    /// </summary>
    string GetByRequirement(MicrosoftGraphAccessTokenRequirement requirement);

    /// <summary>
    /// The stored token whatever its requirement; throws when there is none.
    /// </summary>
    string Get();
}
