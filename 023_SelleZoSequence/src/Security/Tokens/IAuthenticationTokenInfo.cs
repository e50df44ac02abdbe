using System;

namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// The session a user signed in with.
    /// </summary>
    public interface IAuthenticationTokenInfo
    {
        string AuthenticationType { get; }

        DateTime ValidFrom { get; }

        DateTime ValidTo { get; }
    }
}
