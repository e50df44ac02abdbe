namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    /// <summary>
    /// Enumeration of access token validations that can be run.
    /// </summary>
    public enum eOpenIdAccessTokenValidation
    {
        /// <summary>
        /// Selects which access token checks ValidateAccessToken applies.
        /// </summary>
        AuthorizationCodeFlow,
        Implicit
    }
}
