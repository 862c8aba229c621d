/*
 * Exposes a password as a SecureString instead of a plain string.
 */
using System.Security;

namespace Talbevia.Reports.Mvvm
{
    public interface IHavePassword
    {
        SecureString Password { get; }
    }
}
