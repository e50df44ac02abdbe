using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
    /// <summary>
    /// Represents a method that creates a service container.
    /// </summary>
    internal delegate IServiceContainer ServiceContainerCreatorCallback();
}
