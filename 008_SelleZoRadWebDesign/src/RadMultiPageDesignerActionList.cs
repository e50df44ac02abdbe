/*
 * Builds the smart-tag panel for a multi-page control at design time. GetSortedActionItems lists
 * an add-page-view command and two property editors ahead of the inherited items. The panel binds
 * those entries by name to AddPageView, SelectedIndex and RenderSelectedPageOnly below.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    public class RadMultiPageDesignerActionList : RadWebControlDesignerActionList
    {
        public RadMultiPageDesignerActionList(ControlDesigner designer)
            : base(designer, designer.Component)
        {
        }

        protected override string ProductName
        {
            get { return "MultiPage"; }
        }

        protected override bool EnableSkinChooser
        {
            get { return false; }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection newColl = new DesignerActionItemCollection();

            //PageView specific tasks

            newColl.Add(new DesignerActionMethodItem(this, "AddPageView", "Add RadPageView"));
            // The first string must match the public property name on this class exactly, since
            // the panel looks it up by name.
            newColl.Add(new DesignerActionPropertyItem("SelectedIndex", "Selected Index"));
            newColl.Add(new DesignerActionPropertyItem("RenderSelectedPageOnly", "RenderSelectedPageOnly"));

            CopyActionItemsTo(base.GetSortedActionItems(), newColl);

            return newColl;
        }


        public void AddPageView()
        {
            RadPageView pageView = new RadPageView();

            // Appends a new page view as the last child of the multi-page in the document, so
            // repeated clicks add views in order.
            this.RootDesigner.AddControlToDocument(
                pageView,
                (Control)Component,
                ControlLocation.LastChild);
        }

        public int SelectedIndex
        {
            get { return ((RadMultiPage)Component).SelectedIndex; }
            // Setting the value through the property descriptor, not on the component directly,
            // lets the host see a component change, so the edit is persisted and can be undone.
            set { TypeDescriptor.GetProperties((RadMultiPage)Component)["SelectedIndex"].SetValue((RadMultiPage)Component, value); }
        }

        public bool RenderSelectedPageOnly
        {
            get { return ((RadMultiPage)Component).RenderSelectedPageOnly; }
            set { TypeDescriptor.GetProperties((RadMultiPage)Component)["RenderSelectedPageOnly"].SetValue((RadMultiPage)Component, value); }
        }

        protected override void OpenOnlineExamples()
        {
            OpenResource("http://demos.vendor.example/aspnet-ajax/tabstrip/examples/functionality/multipage/defaultcs.aspx", "Open Resource");
        }

        protected override void OpenHelp()
        {
            OpenResource("http://docs.vendor.example/devtools/aspnet-ajax/controls/tabstrip/radmultipage/overview", "Open Resource");
        }
    }
}
