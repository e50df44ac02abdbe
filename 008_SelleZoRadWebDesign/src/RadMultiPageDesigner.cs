/*
 * Designer for RadMultiPage. It shows a placeholder when there is no content and appends its own
 * action list to the inherited ones. SelectPageView changes SelectedIndex to a page view's Index
 * inside a designer transaction and then redraws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadMultiPageDesigner
        : ContainerControlDesigner
    {
        protected override string GetEmptyDesignTimeHtml()
        {
            return this.CreatePlaceHolderDesignTimeHtml(string.Format("Please use the PageViews collection editor to add page views ..."));
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection collection = new DesignerActionListCollection();
                collection.AddRange(base.ActionLists);
                // The inherited lists are added first, so the RadMultiPage actions appear after
                // them.
                collection.Add(new RadMultiPageDesignerActionList(this));
                return collection;
            }
        }

        internal void SelectPageView(RadPageView pageView)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(Component)["SelectedIndex"];

            // The SelectedIndex change is made through the property descriptor inside a named
            // transaction, so the host records it as one edit. Redrawing waits until the
            // transaction is committed.
            using (DesignerTransaction t = ((IDesignerHost)GetService(typeof(IDesignerHost))).CreateTransaction("Update RadMultiPage.SelectedIndex"))
            {
                prop.SetValue(Component, pageView.Index);
                t.Commit();
            }

            UpdateDesignTimeHtml();
        }
    }
}
