namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    /// <summary>
    /// An error state that also tells how to redirect the user. (No part holds this type; written
    /// from its implementer <see cref="RedirectErrorState"/> and the two interfaces it joins.)
    /// </summary>
    internal interface IRedirectErrorState : IRedirectState, IErrorState
    {
    }
}
