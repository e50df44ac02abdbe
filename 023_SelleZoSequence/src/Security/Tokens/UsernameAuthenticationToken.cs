namespace SelleZo.Sequence.Security.Tokens
{
    public class UsernameAuthenticationToken : AuthenticationToken
    {
        public UsernameAuthenticationToken(string username, string password, bool isPersistent)
        {
            Username = username;
            Password = password;
            IsPersistent = isPersistent;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }

        public bool IsPersistent { get; private set; }

        public override string Name
        {
            get { return Username; }
        }
    }
}
