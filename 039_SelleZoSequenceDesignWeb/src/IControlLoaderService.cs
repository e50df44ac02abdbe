/*
 * Declares a service that creates web controls either from a virtual path or from a type and
 * constructor arguments.
 */
namespace SelleZo.Sequence.Design.Web
{
    using System;
    using System.Web.UI;

    public interface IControlLoaderService
    {
        // Methods
        Control LoadControl(string virtualPath);
        Control LoadControl(Type t, object[] parameters);
    }
}
