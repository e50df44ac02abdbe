namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// Signs in again with a stored session.
    /// </summary>
    public class SessionAuthenticationToken : AuthenticationToken
    {
        private readonly SessionAuthenticationTokenData data;

        public SessionAuthenticationToken(SessionAuthenticationTokenData data)
        {
            this.data = data;
        }

        public string Id
        {
            get { return data.Id; }
        }

        public int OriginalUserId
        {
            get { return data.OriginalUserId; }
        }

        public override string AuthenticationType
        {
            get { return data.AuthenticationType; }
        }
    }
}
