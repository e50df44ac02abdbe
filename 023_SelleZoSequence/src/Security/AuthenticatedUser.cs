using System;
using System.Globalization;
using System.Security.Principal;
using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// A signed-in user: the user acting (<see cref="CurrentUserInfo"/>) and the user who signed in
    /// (<see cref="OriginalUserInfo"/>); they differ while a delegate acts for someone else.
    /// It is its own principal and identity (the thread's principal while impersonated).
    /// </summary>
    [Serializable]
    public class AuthenticatedUser : IPrincipal, IIdentity
    {
        public AuthenticatedUser(IUserInfo currentUserInfo, IUserInfo originalUserInfo, IAuthenticationTokenInfo tokenInfo)
        {
            if (currentUserInfo == null)
                throw new ArgumentNullException(nameof(currentUserInfo));
            CurrentUserInfo = currentUserInfo;
            OriginalUserInfo = originalUserInfo ?? currentUserInfo;
            TokenInfo = tokenInfo;
        }

        public IUserInfo CurrentUserInfo { get; private set; }

        public IUserInfo OriginalUserInfo { get; private set; }

        public IAuthenticationTokenInfo TokenInfo { get; private set; }

        public int UserId
        {
            get { return CurrentUserInfo.UserId; }
        }

        public int OriginalUserId
        {
            get { return OriginalUserInfo.UserId; }
        }

        public bool IsDelegate
        {
            get { return UserId != OriginalUserId; }
        }

        public bool IsAdministrator
        {
            get { return CurrentUserInfo.IsAdministrator; }
        }

        public bool IsDeveloper
        {
            get { return CurrentUserInfo.IsDeveloper; }
        }

        public IIdentity Identity
        {
            get { return this; }
        }

        public string Name
        {
            get { return CurrentUserInfo.UserName; }
        }

        public string AuthenticationType
        {
            get { return TokenInfo != null ? TokenInfo.AuthenticationType : null; }
        }

        public bool IsAuthenticated
        {
            get { return true; }
        }

        /// <summary>
        /// Roles are granted through access control, not through the principal.
        /// </summary>
        public bool IsInRole(string role)
        {
            return false;
        }

        public override string ToString()
        {
            return IsDelegate
                ? string.Format(CultureInfo.InvariantCulture, "{0} ({1}) on behalf of {2} ({3})", OriginalUserInfo.UserName, OriginalUserId, CurrentUserInfo.UserName, UserId)
                : string.Format(CultureInfo.InvariantCulture, "{0} ({1})", CurrentUserInfo.UserName, UserId);
        }
    }
}
