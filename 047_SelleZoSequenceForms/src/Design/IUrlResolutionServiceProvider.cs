using System.Linq;
using System.Web.UI;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Encapsulates a basic URL resolution service that is primarily
    /// retrieved by classes that implement the 
    /// <see cref="IUrlResolutionServiceProvider" /> interface.
    /// </summary>
    public interface IUrlResolutionServiceProvider
    {
        /// <summary>
        /// Creates a new URL resolution service from the specified host.
        /// </summary>
        /// <param name="designerHost">The design host from where to create the
        /// URL resolution service.</param>
        IUrlResolutionService CreateUrlResolutionService(IDesignerHost designerHost);
    }
}
