/*
 * Declares how the nonce cookie is written during handling and read back during authentication.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using static SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages.SignInResponseStage;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    internal interface INonceCookieHandler
    {
        /// <summary>
        /// Looks up the cookie by the given nonce, returns its data through the out parameter, and
        /// reports the outcome as an error state.
        /// </summary>
        ErrorStateAndContext ReadCookie(AuthenticationContext authenticationContext, string nonce, out CookieData cookieData);
        void WriteCookie(HandlingContext handlingContext, CookieData nonceAndState);
    }
}
