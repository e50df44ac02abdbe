/*
 * Smart-tag action list for RadNotification that overrides only ProductName, returning
 * "Notification"; every action item comes from the RadWebControlDesignerActionList base.
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    class RadNotificationDesignerActionList : RadWebControlDesignerActionList
    {
        private RadNotificationDesigner _designer;

        public RadNotificationDesignerActionList(RadNotificationDesigner designer, System.ComponentModel.IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get { return "Notification"; }
        }
    }
}
