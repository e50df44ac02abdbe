/*
 * Supplies design-time behavior for a RadDropDownList by filling in the hooks of
 * ControlItemContainerDesigner: fixed title strings, an action list bound to the control, an item
 * editor form, and rendering choices. The component is cast once and cached in DropDownList, which
 * the action list receives.
 */
using System.Windows.Forms;
using System.Design;
using System.Security.Permissions;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Web.UI.Design;



namespace SelleZo.Rad.Web.Design
{
    public class RadDropDownListDesigner : ControlItemContainerDesigner
    {
        private SelleZo.Rad.Web.UI.RadDropDownList _dropDownList;
        public SelleZo.Rad.Web.UI.RadDropDownList DropDownList
        {
            get
            {
                // The cast runs on first access only, and throws InvalidCastException if Component
                // is not a RadDropDownList.
                if (_dropDownList == null)
                {
                    _dropDownList = (SelleZo.Rad.Web.UI.RadDropDownList)this.Component;
                }

                return _dropDownList;
            }
        }

        internal override string ControlItemContainerTitle
        {
            get
            {
                return "RadDropDownList";
            }
        }

        internal override string ControlItemTitle
        {
            get
            {
                return "DropDownListItem";
            }
        }

        internal override string ShortControlItemContainerName
        {
            get
            {
                return "DropDownList";
            }
        }

        protected override ControlItemContainerActionList ActionList
        {
            get
            {
                // A new action list is built on every read, each bound to this designer and the
                // cached control.
                return new RadDropDownListDesignerActionList(this, DropDownList);
            }
        }




        protected override ControlItemContainerEditor CreateEditorForm()
        {
            // Casts Component directly instead of going through the cached DropDownList property.
            return new RadListBoxItemEditor((SelleZo.Rad.Web.UI.RadDropDownList)this.Component, this);
        }

        protected override void AddItemTemplatesGroup(System.Web.UI.Design.TemplateGroupCollection templateGroups)
        {
            //No templates for dropdowns
        }

        protected override string GetEmptyDesignTimeHtml()
        {
            // An empty drop-down gets the same markup as a populated one, so no separate
            // placeholder is rendered.
            return GetDesignTimeHtml();
        }

        protected override bool ControlHasChildren()
        {
            // Reports children whatever the current item count.
            return true;
        }
    }
}
