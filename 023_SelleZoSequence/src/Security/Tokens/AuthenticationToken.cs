namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// What a user presents to sign in; the data provider resolves it to a user.
    /// </summary>
    public abstract class AuthenticationToken
    {
        public virtual string AuthenticationType
        {
            get { return null; }
        }

        public virtual string Name
        {
            get { return null; }
        }
    }
}
