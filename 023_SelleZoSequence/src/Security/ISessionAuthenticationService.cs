namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Ends or prolongs the session of the current user.
    /// </summary>
    public interface ISessionAuthenticationService
    {
        void Logout();

        void Renew();
    }
}
