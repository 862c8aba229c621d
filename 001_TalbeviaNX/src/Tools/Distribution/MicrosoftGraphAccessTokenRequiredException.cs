/*
 * Exception signalling that no Graph access token was available; its message is the localized
 * CouldNotGetMicrosoftGraphApiAccessToken text. It carries the mail sending option that needed the
 * token. GetObjectData stores MailSendingOption under its property name and the protected
 * constructor restores it, so the option survives serialization.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.NX.Tools.Distribution;

[Serializable]
internal class MicrosoftGraphAccessTokenRequiredException : TalbeviaException, ISerializable
{
    public string MailSendingOption { get; }

    public MicrosoftGraphAccessTokenRequiredException(string mailSendingOption)
        : base(Resources.CouldNotGetMicrosoftGraphApiAccessToken)
    {
        MailSendingOption = mailSendingOption;
    }

    protected MicrosoftGraphAccessTokenRequiredException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        MailSendingOption = info.GetString(nameof(MailSendingOption));
    }

    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(nameof(MailSendingOption), MailSendingOption);
    }
}
