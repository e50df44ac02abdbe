/*
 * Smart-tag action list for RadContextMenu. It extends the inherited menu-item actions with an
 * Edit Targets command and the Flow and ClickToOpen properties. The command calls back into the
 * designer's BuildTargets, which opens the target editor. The properties read the component
 * directly but write through its TypeDescriptor property descriptors instead of calling the
 * setters.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provides an extensible list of tags and behavior for a RadContextMenu designer.
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class RadContextMenuDesignerActionList
        : HierarchicalControlItemContainerActionList<RadMenuItem>
    {
        #region Private Members

        /// <summary>
        /// Used for BuildTargets and for the title inside the command's description.
        /// </summary>
        private RadContextMenuDesigner _designer;

        #endregion

        #region DesignerActionList Members

        private DesignerActionItemCollection _actionItems;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RadContextMenuDesignerActionList"/> class.
        /// </summary>
        public RadContextMenuDesignerActionList(RadContextMenuDesigner designer, RadContextMenu component)
            : base(designer, component)
        {
            _designer = designer;
        }

        #endregion

        #region DesignerActionList Members

        /// <summary>
        /// Provides the designer actions displayed in a DesignerActionList panel.
        /// </summary>
        /// <returns></returns>
        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                // The list is built once and cached. The base items come first, and the three
                // extra entries follow them.
                if (_actionItems == null)
                {
                    _actionItems = base.ActionItems;

                    // The member name "EditTargets" must match the public method below, which the
                    // designer calls by name. The final true also exposes the command as a
                    // designer verb. The description reads "Edit the Targets of the
                    // RadContextMenu."
                    _actionItems.Add(new DesignerActionMethodItem(
                        this,
                        "EditTargets",
                        "Edit Targets",
                        String.Empty,
                        String.Format("Edit the Targets of the {0}.", _designer.ControlItemContainerTitle),
                        true
                    ));

                    // The names "Flow" and "ClickToOpen" must match the public properties of this
                    // class.
                    _actionItems.Add(new DesignerActionPropertyItem("Flow", "Flow"));
                    _actionItems.Add(new DesignerActionPropertyItem("ClickToOpen", "ClickToOpen"));
                }
                return _actionItems;
            }
        }

        #endregion
     
        public void EditTargets()
        {
            _designer.BuildTargets();
        }

        public ItemFlow Flow
        {
            get
            {
                return ((RadMenu)Component).Flow;
            }
            set
            {
                // Writing through the descriptor lets the designer's property-change handling see
                // the new value.
                TypeDescriptor.GetProperties((RadMenu)Component)["Flow"].SetValue((RadMenu)Component, value);
            }
        }

        public bool ClickToOpen
        {
            get
            {
                // This getter casts to RadContextMenu, because ClickToOpen is read from that type
                // rather than from RadMenu.
                return ((RadContextMenu)((RadMenu)Component)).ClickToOpen;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMenu)Component)["ClickToOpen"].SetValue((RadMenu)Component, value);
            }
        }
    }
}
