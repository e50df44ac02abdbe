using SelleZo.Sequence.Design.Web.UI.Shell;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents the different types of scenarios that
    /// use toolbox items.
    /// </summary>
    public interface IFormToolboxItem : IToolboxItem
    {
        /// <summary>
        /// Gets the HTML representation of the item.
        /// </summary>
        /// <param name="host">The <see cref="IDesignerHost"/>
        /// where the item should be added.</param>
        string GetToolHtml(IDesignerHost host);
    }
}
