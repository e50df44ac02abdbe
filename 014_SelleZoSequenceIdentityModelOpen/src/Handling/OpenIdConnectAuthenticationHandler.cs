/*
 * Entry point that routes requests below the configured module path to a protocol stage. The path
 * segment after the module path names the stage, which the stage factory creates and runs with a
 * new HandlingContext.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using System;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    class OpenIdConnectAuthenticationHandler
    {
        private IOpenIdConnectAppConfiguration configuration;

        internal OpenIdConnectAuthenticationHandler(IOpenIdConnectAppConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            this.configuration = configuration;
        }

        public void Authenticate(HttpContextBase context, string appRelativePath)
        {
            // Drops the first character before matching. For "/oidc/signinresponse" with
            // ModulePath "oidc", the stage name becomes "signinresponse", and the character right
            // after the module path is skipped as a separator.
            appRelativePath = !string.IsNullOrEmpty(appRelativePath) ? appRelativePath.Substring(1) : string.Empty;

            if (appRelativePath.StartsWith(configuration.ModulePath, StringComparison.OrdinalIgnoreCase))
            {
                // A path that is exactly the module path, or the module path plus one character,
                // names no stage and throws. Paths outside the module path return without action.
                if (appRelativePath.Length <= configuration.ModulePath.Length + 1)
                {
                    throw new Exception("unrecognized path suffix on path " + appRelativePath);
                }
                string stageName = appRelativePath.Substring(configuration.ModulePath.Length + 1);

                RunStage(context, stageName);
            }
        }

        private void RunStage(HttpContextBase context, string stageName)
        {
            var stage = OpenIdConnectHandlingEnvironment.Environment.StageFactory.CreateStage(
                stageName);

            stage.HandleStage(new HandlingContext()
            {
                HttpContext = context,
                Configuration = configuration
            });

            DiagnosticUtility.Host.TraceInformation(
                string.Format("open id handling stage {0} succeeded", stageName));
        }
    }
}
