/*
 * Holds a stored sign-in session's fields as plain settable properties, and supplies the
 * authentication type and validity window that IAuthenticationTokenInfo reads.
 */
using System;

namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// A stored sign-in session, keyed by id and application id.
    /// </summary>
    public class SessionAuthenticationTokenData : IAuthenticationTokenInfo
    {
        public string Id { get; set; }

        public string ApplicationId { get; set; }

        public string AuthenticationType { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public int UserId { get; set; }

        public int OriginalUserId { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Nullable, so a session record can carry no logout date at all.
        /// </summary>
        public DateTime? LogoutDate { get; set; }
    }
}
