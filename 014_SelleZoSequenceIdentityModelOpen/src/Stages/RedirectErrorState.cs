/*
 * Plain settable holder for a user message, a system message, a redirection mode and an error Guid
 * behind IRedirectErrorState.
 */
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
	public class RedirectErrorState : IRedirectErrorState
	{
		public string UserMessage { get; set; }

		public string SystemMessage { get; set; }

		public eRedirectionMode RedirectionMode { get; set; }

		public Guid InternalErrorGuid { get; set; }
	}
}
