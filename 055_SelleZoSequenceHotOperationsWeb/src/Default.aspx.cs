/*
 * Entry page that clears the user's cached Hot Operations state, builds a fresh solution context
 * and server-transfers to RoleSelection.aspx with the resolved solution id. If no context is
 * built, or anything throws, it transfers to the error page with a resource key instead.
 */
using SelleZo.Sequence.Runtime.Web.UI;
using System;

namespace SelleZo.Sequence.HotOperations.Web
{
    // Diagnostics below is the core's (SelleZo.Sequence.Diagnostics), not 010's internal SelleZo.Sequence.HotOperations.Diagnostics.
    using Diagnostics = SelleZo.Sequence.Diagnostics;

    public class Default : PortalBasePage
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);     

            try
            {
                var solutionContext = HotOperationSolutionContext.Resolve(Engine, Context);
                if (solutionContext == null)
                {
                    HotOperationsPortalBasePage.ExecuteError("HotOperationsSettingsError");
                }
                else
                {
                    // SolutionId comes from ?solutionId, else the user's first solution, else
                    // Guid.Empty when the user has none.
                    var transferAddress = "RoleSelection.aspx?solutionId=" + solutionContext.SolutionId; 
                    // Server.Transfer ends the request with ThreadAbortException, which the empty
                    // catch lets pass without tracing.
                    Server.Transfer(transferAddress);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                if (Diagnostics.DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
                HotOperationsPortalBasePage.ExecuteError("HotOperationsGeneralError");
            }
        }
    }
}
