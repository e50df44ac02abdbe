namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// Names a user by id, for running work as that user (no password involved).
    /// </summary>
    public class UserAuthenticationToken : AuthenticationToken
    {
        public UserAuthenticationToken(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; private set; }
    }
}
