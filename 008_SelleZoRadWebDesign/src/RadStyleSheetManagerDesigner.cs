using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer for RadStyleSheetManager. It renders a placeholder on the design surface and
    /// supplies the manager's smart-tag list.
    /// </summary>
    public class RadStyleSheetManagerDesigner : ScriptManagerDesignerBase
    {
        private RadStyleSheetManager _styleSheetManager;

        private RadStyleSheetManager StyleSheetManager
        {
            get
            {
                // The component is cast once and cached. Precondition: the component must be a
                // RadStyleSheetManager.
                if (_styleSheetManager == null)
                {
                    _styleSheetManager = (RadStyleSheetManager)Component;
                }

                return _styleSheetManager;
            }
        }

        #region DesignerBase abstract implementation

        /// <summary>
        /// Gets a string representation of the designer's UI that can be injected into the DesignerRegion.
        /// </summary>
        /// <returns>A string representation of the designer's UI.</returns>
        public override string GetDesignTimeHtml()
        {
            // Renders a container placeholder showing the type name and ID. No dialog message is
            // passed and the dialog is not shown.
            return GetContainerDesignTimeHtml(Component.Site, StyleSheetManager.GetType().Name, StyleSheetManager.ID, /*showDialogMessage*/ null, null, /*showDialog*/ false);
        }

        /// <summary>Fills the given action list collection with actionlists owns by the designer.
        /// This method adds the RadStyleSheetManager's <see cref="T:RadStyleSheetManagerDesignerActionList"/>
        /// </summary>
        /// <param name="actionLists">Collection of action lists for the designer to be added into.</param>
        public override void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            // Only the manager's own list is added here. The collection passed in is filled by the
            // caller.
            actionLists.Add(new RadStyleSheetManagerDesignerActionList(this, Component));
        }


        #endregion
    }
}
