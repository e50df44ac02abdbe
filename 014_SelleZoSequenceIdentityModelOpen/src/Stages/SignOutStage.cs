/*
 * An IStage whose HandleStage does nothing: it reads no context and writes no response, so the
 * stage leaves the request as it found it.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
	class SignOutStage : IStage
	{
		protected HandlingContext handlingContext;
		protected ICookieManager cookieManager = new CookieManager();

		public void HandleStage( HandlingContext context )
		{
		}
	}
}
