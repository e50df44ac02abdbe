/*
 * Declares a list editor that exposes the selected dynamic proxy factory by name and hash and
 * raises an event when the selection changes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    using System;

    public interface IDynamicProxyFactoryListEditor
    {
        // Events
        event EventHandler SelectedFactoryChanged;

        // Properties
        string SelectedFactoryHash { get; }
        string SelectedFactoryName { get; set; }
    }
}
