/*
 * Declares a designer host that is both a service provider and a service container, exposing the
 * root component, the designer and the current edit context.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.ComponentModel;
    using System;
    using System.ComponentModel.Design;

    public interface IComponentDesignerHost : IServiceProvider, IServiceContainer
    {
        IComponentEditContext CurrentEditContext { get; }
        object RootComponent { get; }
        IWebDesigner Designer { get; }

        /// <summary>
        /// Returns a new edit context and hands back the component it covers through the out
        /// parameter.
        /// </summary>
        IComponentEditContext RequestEditContext(out object component);
    }
}
