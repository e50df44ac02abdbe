using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents the control designer action service.
    /// </summary>
    internal interface IControlDesignerActionService
    {
        /// <summary>
        /// Gets designer action lists collection.
        /// </summary>
        /// <param name="component">Control instance to gather action lists for.</param>
        /// <param name="actionLists">Collection of designer action lists.</param>
        void GetComponentDesignerActions(Control component, DesignerActionListCollection actionLists);
    }
}
