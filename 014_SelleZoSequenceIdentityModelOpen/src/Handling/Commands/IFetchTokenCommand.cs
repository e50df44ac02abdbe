/*
 * Declares a one-method command contract that takes an AuthenticationContext and returns an
 * ErrorStateAndContext telling the caller how the attempt ended.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using static SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages.SignInResponseStage;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands
{
    internal interface IFetchTokenCommand
    {
        ErrorStateAndContext Execute(AuthenticationContext authenticationContext);

    }
}
