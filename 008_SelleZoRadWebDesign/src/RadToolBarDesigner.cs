using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Design.ToolBar;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// RadToolBar designer class
    /// </summary>
    public class RadToolBarDesigner : ControlItemContainerDesigner
    {
        #region Private members

        /// <summary>
        /// Set on first access to ToolBar and cached after that.
        /// </summary>
        private RadToolBar _toolBar;

        /// <summary>
        /// Gets the toolbar.
        /// </summary>
        /// <value>The toolbar.</value>
        public RadToolBar ToolBar
        {
            get
            {
                if (this._toolBar == null)
                {
                    this._toolBar = (RadToolBar)Component;
                }
                return this._toolBar;
            }
        }

        #endregion

        #region New Properties and Methods

        /// <summary>
        /// Gets the item template property name
        /// </summary>
        protected override string ItemTemplatePropertyName
        {
            get { return "ItemTemplate"; }
        }

        /// <summary>
        /// Gets the long form of the ContainerControlName to be used in displaying text.
        /// </summary>
        internal override string ControlItemContainerTitle
        {
            get { return "RadToolBar"; }
        }

        /// <summary>
        /// Gets the long form of the item name to be used in displaying text.
        /// </summary>
        internal override string ControlItemTitle
        {
            get { return "RadToolBarItem"; }
        }

        /// <summary>
        /// Gets the name of the toolbar.
        /// </summary>
        internal override string ShortControlItemContainerName
        {
            get { return "ToolBar"; }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns the control action list.
        /// </summary>
        protected override ControlItemContainerActionList ActionList
        {
            // The cached toolbar is passed as the list's component.
            get { return new RadToolBarActionList(this, ToolBar); }
        }

        /// <summary>
        /// Creates the dialog form.
        /// </summary>
        protected override ControlItemContainerEditor CreateEditorForm()
        {
            // The editor form works on the component cast to RadToolBar.
            return new ToolBarItemEditor((RadToolBar)Component, this);
        }

        /// <summary>
        /// Suppresses the 'Common' item template group.
        /// </summary>
        /// <param name="templateGroups"></param>
        protected override void AddCommonItemTemplateGroup(TemplateGroupCollection templateGroups)
        {
        }

        /// <summary>
        /// Determines whether the ControlItem supports template.
        /// </summary>
        protected override bool ItemSupportsTemplate(ControlItem item)
        {
            // Only items implementing IRadToolBarButton get an item template.
            return item is IRadToolBarButton;
        }
        #endregion
    }
}
