/*
 * Provides the style sheet manager's smart-tag list, with an EnableStyleSheetCombine toggle placed
 * before the base items. The toggle reads the control directly and writes through its property
 * descriptor. The handler path comes from the control's HttpHandlerUrl, made application-relative.
 * A fixed address serves as the help link.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Web.UI;
using System.Web.UI.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadStyleSheetManagerDesignerActionList : ScriptManagerDesignerActionListBase
    {
        public RadStyleSheetManagerDesignerActionList(RadStyleSheetManagerDesigner designer, IComponent component)
            : base(designer, component)
        {
        }
        #region Abstract realization

        protected override string ProductName
        {
            get { return "StyleSheetManager"; }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            // The item name must match the public property below, because the panel binds to it by
            // that name.
            items.Add(new DesignerActionPropertyItem("EnableStyleSheetCombine", "EnableStyleSheetCombine"));

            CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }
        #endregion

        #region Public properties

		public bool EnableStyleSheetCombine
		{
			get { return StyleSheetManager.EnableStyleSheetCombine; }
            // Writes through the property descriptor rather than assigning directly, so the
            // designer host is told the component changed.
            set { TypeDescriptor.GetProperties(StyleSheetManager)["EnableStyleSheetCombine"].SetValue(StyleSheetManager, value); }
		}
        #endregion

        /// <summary>
        /// Casts on each call and converts the control's current handler URL, so later edits to
        /// HttpHandlerUrl are picked up.
        /// </summary>
        protected override string GetHandlerUrl()
        {
            return MakePathApplicationRelative(
                ((RadStyleSheetManager)Component).HttpHandlerUrl);
        }

        protected override string HelpUrlFormatString
        {
            get
            {
                return
                  "http://docs.vendor.example/devtools/aspnet-ajax/controls/stylesheetmanager/overview";
            }
        }
        
        #region RadStyleSheetManager properties

        /// <summary>
        /// Casts on every access; a component of any other type makes the toggle throw.
        /// </summary>
        public RadStyleSheetManager StyleSheetManager
        {
            get
            {
                return (RadStyleSheetManager)base.Component;
            }
        }
        #endregion
    }
}
