using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
    /// <summary>
    /// The design surface manager of the browser-hosted form designer: its surfaces report to the
    /// user through the design session (<see cref="FormDesignUIService"/>) rather than through
    /// windows.
    /// </summary>
    internal class ClientFormDesignSurfaceManager : FormDesignSurfaceManager
    {
        internal ClientFormDesignSurfaceManager(IServiceProvider provider)
            : base(provider)
        {
            this.ServiceContainer.AddService(typeof(IUIService), FormDesignUIService.Instance);
        }
    }
}
