namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    /// <summary>
    /// An error state that also tells how to redirect the user.
    /// </summary>
    internal interface IRedirectErrorState : IRedirectState, IErrorState
    {
    }
}
