/*
 * Starts service-provider-initiated sign-in. It picks the default partner identity provider and
 * lets the binding named by that provider's single sign-on setting send the login request through
 * the response. It then reports 200 text/html.
 */
using SelleZo.Sequence.IdentityModel.Bindings;
using SelleZo.Sequence.IdentityModel.Diagnostics;
using System;
using System.Net;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    internal class SignInCommand: ICommand
    {
        public const string Name = "SignIn";
        private const string bindingQueryParameter = "binding";

        private readonly ISamlOptions options;

        internal SignInCommand(ISamlOptions options)
        {
            // Null options fail at construction, so Run can dereference them without a check.
            this.options = options ?? throw new ArgumentNullException(nameof(options));
        }

        #region [ ICommand members ]

        public CommandResult Run(HttpContextBase context)
        {
            // Checking Count first gives a clear error when no providers are configured, before
            // Default is read.
            if (options.PartnerIdentityProviders.Count == 0)
            {
                throw new InvalidOperationException("No PartnerIdentityProviders were defined");
            }

            var idp = options.PartnerIdentityProviders.Default;

            SendRequestForIdp(context, context.Request, context.Response, idp);

            // No Content is set here; the result carries only a status and a content type.
            var result = new CommandResult()
            {
                HttpStatusCode = HttpStatusCode.OK,
                ContentType = "text/html",
            };

            Trace.TraceCommandResult(SelleZo.Sequence.Diagnostics.DiagnosticUtility.Host, result);

            return result;
        }

        #endregion [ ICommand members ]

        #region [ Private methods ]

        private static void SendRequestForIdp(HttpContextBase context, HttpRequestBase request, HttpResponseBase response, IPartnerIdentityProviderOptions idp)
        {
            SamlBinding.Get(idp.SingleSignOnServiceBinding)
              .SendLoginRequest(context, request, response, idp.Name);
        }

        #endregion [ Private methods ]
    }
}
