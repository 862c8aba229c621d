namespace Talbevia.NX.Tools.Distribution;

/// <summary>
/// The delegated Microsoft Graph permission the add-in is asked to get a token for. The OrSave
/// members are for interactive runs, where saving the report is left as a fallback.
/// </summary>
public enum MicrosoftGraphAccessTokenRequirement
{
    DelegatedSend,
    DelegatedSendOrSave,
    DelegatedDraft,
    DelegatedDraftOrSave
}
