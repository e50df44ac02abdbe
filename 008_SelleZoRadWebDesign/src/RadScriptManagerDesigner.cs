/*
 * Provides the designer for RadScriptManager and its smart-tag list. The designer renders the
 * control as a labelled container at design time and registers one action list. That list adds an
 * EnableScriptCombine toggle to the base script-manager items and supplies the handler URL in
 * application-relative form.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadScriptManagerDesigner : ScriptManagerDesignerBase
    {
        private RadScriptManager _scriptManager;

        /// <summary>
        /// Cast once on first use and cached. It assumes the designed component is a
        /// RadScriptManager.
        /// </summary>
        private RadScriptManager ScriptManager
        {
            get
            {
                if (_scriptManager == null)
                {
                    _scriptManager = ((RadScriptManager)Component);
                }
                return _scriptManager;
            }
        }

        public override string GetDesignTimeHtml()
        {
            // Shows a placeholder box labelled with the control's type name and ID, since the
            // manager has no visible output of its own.
            return GetContainerDesignTimeHtml(Component.Site, ScriptManager.GetType().Name, ScriptManager.ID, null, null, false);
        }

        public override void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            actionLists.Add(new RadScriptManagerDesignerActionList(this, Component));
        }

    }

    class RadScriptManagerDesignerActionList : ScriptManagerDesignerActionListBase
    {
        public RadScriptManagerDesignerActionList(RadScriptManagerDesigner designer, IComponent component)
            : base(designer, component)
        {
        }

        protected override string ProductName
        {
            get
            {
                return "ScriptManager";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            // The toggle entry is added first. The base class's items are then merged in through
            // CopyActionItemsTo.
            items.Add(new DesignerActionPropertyItem("EnableScriptCombine", "EnableScriptCombine"));

            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        protected override string GetHandlerUrl()
        {
            // The handler URL is passed through the shared helper so the base list receives an
            // application-relative path.
            return RadWebControlDesignerActionList.MakePathApplicationRelative(((RadScriptManager)Component).HttpHandlerUrl);
        }

        public bool EnableScriptCombine
        {
            get
            {
                return ((RadScriptManager)Component).EnableScriptCombine;
            }
            set
            {
                // Setting through the property descriptor lets the designer host record and
                // persist the change.
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(Component)["EnableScriptCombine"];
                descriptor.SetValue(Component, value);
            }
        }

        public RadScriptManager ScriptManager
        {
            get
            {
                return (RadScriptManager)Component;
            }
        }
    }


}
