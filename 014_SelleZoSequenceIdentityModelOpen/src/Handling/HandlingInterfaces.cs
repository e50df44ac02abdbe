/*
 * Declares two handling contracts. One signs the session authentication module in with an optional
 * expiry, or signs it out. The other resolves a relative URL against the current request.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using static SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages.SignInResponseStage;
using System;
using System.IdentityModel.Services;
using System.Security.Claims;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    internal interface ISessionHandler
    {
        void SignInSessionAuthenticationModule(HandlingContext context, DateTime? expirationDate);
        void SignOutSessionAuthenticationModule();
    }
    internal interface IUrlResolver
    {
        string ResolveUrl(System.Web.HttpRequestBase request, string relativeUrl);
    }
}
