/*
 * ASP.NET module that routes requests under the configured module path to SAML commands. Init
 * loads the SAML configuration and hooks AuthenticateRequest. The handler strips the app-relative
 * prefix, cuts off the module path and runs the command named by the rest, applying its result
 * unless the command has already handled the response. A static constructor subscribes once per
 * application domain to AuthenticationManager.LoggedOut, which transfers the request to the Logout
 * command.
 */
namespace SelleZo.Sequence.IdentityModel.Services
{
	using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Web;

    using SelleZo.Sequence.IdentityModel.Configuration;

    using SelleZo.Sequence.Web;

    using SelleZo.Sequence.IdentityModel.Extensions;
    using SelleZo.Sequence.IdentityModel.Commands;
    using SelleZo.Sequence.IdentityModel.Diagnostics;

    using Trace = SelleZo.Sequence.IdentityModel.Diagnostics.Trace;
    using HttpContextWrapper = System.Web.HttpContextWrapper;
    using SelleZo.Sequence.Diagnostics;

    [ExcludeFromCodeCoverage]
    public class SamlAuthenticationModule : IHttpModule
    {
        static SamlAuthenticationModule()
        {
            AuthenticationManager.LoggedOut += OnAuthenticationManagerLoggedOut;
        }

        public void Init(HttpApplication context)
        {
            SAMLConfigurationResolver.InitializeSAMLConfiguration();
            context.AuthenticateRequest += OnAuthenticateRequest;
        }

        public void Dispose()
        {
        }

        private void OnAuthenticateRequest(object sender, EventArgs e)
        {
            ISamlOptions options = ConfigurationUtil.GetConfiguration();

            if (options.Enabled)
            {
                var application = (HttpApplication)sender;

                string path = application.Request.AppRelativeCurrentExecutionFilePath;
                // AppRelativeCurrentExecutionFilePath begins with ~, so ~/x/Acs becomes /x/Acs;
                // with ModulePath /x the command name is /Acs.
                path = !String.IsNullOrEmpty(path) ? path.Substring(1) : String.Empty;

                // The prefix test ignores case and is not bounded by a slash, so every path that
                // starts with the module path text is routed.
                if (path.StartsWith(options.ModulePath, StringComparison.OrdinalIgnoreCase))
                {
                    string commandName = path.Substring(options.ModulePath.Length);
                    RunCommand(new HttpContextWrapper(application.Context), commandName, options);
                }
            }
        }

        private static void RunCommand(HttpContextWrapper context, string commandName, ISamlOptions options)
        {
            Commands.CommandResult result = options.CommandFactory.GetCommand(commandName, options).Run(context);
            // Exceptions from Run propagate, so success is traced only after the command returns.
            Trace.TraceCommandSuccess(DiagnosticUtility.Host, commandName);

            if (!result.HandledResult)
            {
                // Session sign-in or sign-out is done before the result writes the response.
                result.SignInOrOutSessionAuthenticationModule();
                result.Apply(context.Response);
            }
        }

        private static void OnAuthenticationManagerLoggedOut(object sender, EventArgs e)
        {
            ISamlOptions options = ConfigurationUtil.GetConfiguration();
            // Needs HttpContext.Current, so the event must fire during a request; the transferred
            // request passes through this module again on the Logout path.
            HttpContext.Current.Server.TransferRequest("~/" + options.ModulePath + "/Logout");
        }
    }
}
