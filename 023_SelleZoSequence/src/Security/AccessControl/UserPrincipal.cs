namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The user an access check is made for.
    /// </summary>
    public sealed class UserPrincipal
    {
        public UserPrincipal(IUserInfo userInfo)
        {
            UserInfo = userInfo;
        }

        public IUserInfo UserInfo { get; private set; }

        public int UserId
        {
            get { return UserInfo.UserId; }
        }
    }
}
