/*
 * Contract for one endpoint action: it runs against the current HTTP context and returns a
 * CommandResult.
 */
using System.Web;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    public interface ICommand
    {
        CommandResult Run(HttpContextBase context);
    }
}
