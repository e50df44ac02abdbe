/*
 * Produces a 404 result with no body, keeping the default NoCache, and traces it before returning.
 */
using SelleZo.Sequence.IdentityModel.Diagnostics;
using System.Net;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    internal class NotFoundCommand: ICommand
    {
        #region [ ICommand members ]

        public CommandResult Run(HttpContextBase context)
        {
            var result = new CommandResult()
            {
                HttpStatusCode = HttpStatusCode.NotFound,
            };

            Trace.TraceCommandResult(SelleZo.Sequence.Diagnostics.DiagnosticUtility.Host, result);

            return result;
        }

        #endregion [ ICommand members ]

    }
}
