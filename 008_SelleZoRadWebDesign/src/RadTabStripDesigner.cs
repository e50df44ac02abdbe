using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

using System.Web.UI;
using System.Web.UI.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// RadTabStrip's designer class. 
    /// </summary>
    public class RadTabStripDesigner : HierarchicalControlItemContainerDesigner<RadTab>
    {
        #region Overridden Methods

        /// <summary>
        /// Returns the control action list.
        /// </summary>
        /// <value>The action list.</value>
        protected override ControlItemContainerActionList ActionList
        {
            get { return new RadTabStripActionList(this, Component); }
        }

        /// <summary>
        /// Returns the design time HTML and create designer regions for each individual item.
        /// </summary>
        /// <param name="regions">The designer regions collection.</param>
        /// <returns>Returns the design time HTML.</returns>
        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            // The attributes must be assigned before the regions are created and the HTML is
            // rendered. Otherwise the rendered tabs carry no region index.
            AssignDesignerRegionAttributes();

            this.CreateDesignerRegions(regions);

            return base.GetDesignTimeHtml(regions);
        }

        /// <summary>
        /// Creates the designer regions for the items.
        /// </summary>
        /// <param name="regions">The regions collection.</param>
        private void CreateDesignerRegions(DesignerRegionCollection regions)
        {
            // Each non-separator tab gets one region. Regions are added in the same order as the
            // indexes assigned in AssignDesignerRegionAttributes, so region N maps to the Nth
            // non-separator tab.
            foreach (RadTab tab in ((RadTabStrip)Component).GetAllTabs())
            {
                if (!tab.IsSeparator)
                {
                    DesignerRegion region = new DesignerRegion(this, tab.UniqueID);
                    region.Description = "Click the tab to select it";
                    region.UserData = tab;
                    regions.Add(region);
                }
            }
        }

        /// <summary>
        /// Handles the Click event.
        /// </summary>
        /// <param name="e">The event.</param>
        protected override void OnClick(DesignerRegionMouseEventArgs e)
        {
            // A click outside any tab region is ignored.
            if (e.Region == null)
            {
                return;
            }

            RadTab selectedTab = (RadTab)e.Region.UserData;

            // The selection change runs in a transaction named "SelectTab" so it can be undone as
            // one step.
            using (DesignerTransaction transaction = ((IDesignerHost)this.GetService(typeof(IDesignerHost))).CreateTransaction("SelectTab"))
            {
                IComponentChangeService changeService = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
                if (changeService != null)
                {
                    try
                    {
                        changeService.OnComponentChanging(this.Component, null);
                    }
                    catch (CheckoutException checkoutException)
                    {
                        // A canceled checkout is swallowed and the selection still proceeds. Any
                        // other checkout failure is rethrown.
                        if (checkoutException != CheckoutException.Canceled)
                        {
                            throw;
                        }
                    }
                }

                selectedTab.Selected = true;

                // When the tab has a page view, the matching view in the linked multipage's
                // designer is selected as well.
                if (selectedTab.PageView != null)
                {
                    DesignSurfaceFacade surfaceFacade = new DesignSurfaceFacade(this.Component.Site);
                    ((RadMultiPageDesigner)surfaceFacade.GetDesigner(selectedTab.TabStrip.MultiPage)).SelectPageView(selectedTab.PageView);
                }

                if (changeService != null)
                {
                    changeService.OnComponentChanged(this.Component, null, null, null);
                }

                transaction.Commit();
            }

            // The surface is refreshed after commit so the newly selected tab is displayed.
            this.UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Assigns the designer region attributes.
        /// </summary>
        private void AssignDesignerRegionAttributes()
        {
            // Works on the view control, not the component, so the design-only attributes affect
            // the rendering only.
            IList<RadTab> tabs = ((RadTabStrip)this.ViewControl).GetAllTabs();
            int regionIndex = 0;
            for (int i = 0; i < tabs.Count; ++i)
            {
                RadTab tab = tabs[i];
                if (tab.IsSeparator == false)
                {
                    // The tab is shown as inline-block. The index counts only non-separator tabs;
                    // for example, tabs A, separator, B get indexes 0 and 1.
                    tab.Style["display"] = "inline-block";
                    tab.Attributes[DesignerRegion.DesignerRegionAttributeName] = regionIndex.ToString();

                    ++regionIndex;
                }
            }
        }

        #endregion

        #region Control Designer

        /// <summary>
        /// Gets the item property name.
        /// </summary>
        internal override string ItemPropertyName
        {
            get { return "Tab"; }
        }

        /// <summary>
        /// Gets the item template property name
        /// </summary>
        protected override string ItemTemplatePropertyName
        {
            get { return "TabTemplate"; }
        }

        /// <summary>
        /// Returns the binding collection editor.
        /// </summary>
        /// <value>The binding collection editor.</value>
        protected override NavigationItemBindingCollectionEditor BindingCollectionEditor
        {
            get { return new NavigationItemBindingCollectionEditor(DesignerView, typeof(RadTabBinding)); }
        }

        /// <summary>
        /// Gets the long form of the ContainerControlName to be used in displaying text.
        /// </summary>
        internal override string ControlItemContainerTitle
        {
            get { return "RadTabStrip"; }
        }

        /// <summary>
        /// Gets the long form of the TabName to be used in displaying text.
        /// </summary>
        internal override string ControlItemTitle
        {
            get { return "RadTab"; }
        }

        /// <summary>
        /// Gets the name of the Tabstrip.
        /// </summary>
        internal override string ShortControlItemContainerName
        {
            get { return "TabStrip"; }
        }
        #endregion
    }
}
