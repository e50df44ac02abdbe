using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Controls;
using System;
using SelleZo.Sequence.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using SelleZo.Sequence.Web.Utility;
using System.Web;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    /// <summary>
    /// A control made up of multiple <see cref="TabStripItem"/> controls.
    /// </summary>
    public class TabsView : TabStrip, ITabsUIView
    {
        private ViewModels.TabsViewModel model = null;

        public object DataContext
        {
            get
            {
                return model;
            }
            set
            {
                model = value as ViewModels.TabsViewModel;
            }
        }

        /// <summary>
        /// Gets the path to an "images" folder, which provides images for the tabs.
        /// </summary>
        protected string ImagesLocaltion
        {
            get
            {
                return PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/";
            }
        }

        #region Initialization properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TabsView"/> is initialized.
        /// </summary>
        private bool IsInitialized
        {
            get
            {
                // Kept in view state so the tabs are filled from the model once and then restored
                // on postbacks.
                return UIExtensions.Get<bool>(ViewState, "IsInitialized");
            }
            set
            {
                UIExtensions.Set<bool>(ViewState, "IsInitialized", value);
            }
        }

        /// <summary>
        /// Gets or sets the number of items in the collection.
        /// </summary>
        /// <value>The number of items in the collection.</value>
        private int ItemsCount
        {
            get
            {
                // Stored so CreateChildControls can rebuild the same number of tab items on
                // postback before view state is loaded into them.
                return UIExtensions.Get<int>(ViewState, "ItemsCount");
            }
            set
            {
                UIExtensions.Set<int>(ViewState, "ItemsCount", value);
            }
        }

        #endregion Initialization properties

        #region Public members

        /// <summary>
        /// Invalidates this view causing its full reinitialization.
        /// </summary>
        public void Invalidate()
        {
            IsInitialized = false;

            ItemsCount = 0;

            // Clearing the flag makes the next EnsureChildControls call rebuild the children.
            if (ChildControlsCreated)
            {
                ChildControlsCreated = false;
            }
        }

        #endregion Public members

        #region ASP.NET overriden members
        /// <summary>
        /// Creates a hierarchy of control objects.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (ItemsCount > 0)
            {
                TabStripItemCollection items = Tabs;
                items.Clear();

                for (int i = 0; i < ItemsCount; i++)
                {
                    TabStripItem tab = new TabStripItem();
                    // The ids must match those given in PopulateTabs, "t0", "t1" and so on, so
                    // restored state and postback events reach the same tabs.
                    tab.ID = "t" + i.ToString(NumberFormatInfo.InvariantInfo);
                    items.Add(tab);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"></see> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The tab items must exist by load so their postback commands can be raised.
            EnsureChildControls();

            base.OnLoad(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();

            // Tabs are filled from the model only once or after Invalidate; on later requests the
            // recreated items keep their view state.
            if (!IsInitialized)
            {
                PopulateTabs();
                IsInitialized = true;
            }

            RegisterClientScripts();

            base.OnPreRender(e);
        }

        /// <summary>
        /// Render the contents of the <see cref="TabStrip"/> control into the specified writer.
        /// </summary>
        /// <param name="writer">The <see cref="HtmlTextWriter"/> object that receives the control contents.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "weTabs");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            TabStripItemCollection tabItems = Tabs;

            int tabCount = tabItems.Count;

            for (int i = 0; i < tabCount; i++)
            {
                TabStripItem tabItem = tabItems[i];
                if (tabItem.Selected)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weTab weTabSelected");
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weTab");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                tabItem.RenderControl(writer);
                writer.RenderEndTag();

                // A divider image is written between tabs only, so three tabs get two dividers.
                if (i < tabCount - 1)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, ImagesLocaltion + "wave_div.gif");
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            }

            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Renders the control into the specified <see cref="HtmlTextWriter" />.
        /// </summary>
        /// <param name="writer">The object that receives the rendered output.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                CssClass = "weTabsContainer weTabsContainerRtl";
            }
            else
            {
                CssClass = "weTabsContainer";
            }

            base.Render(writer);
        }

        /// <summary>
        /// Raises the <see cref="TabStripCommandEventArgs"/> event.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">An object that contains the event data.</param>
        protected override void OnTabStripItemCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            base.OnTabStripItemCommand(sender, e);

            ViewModels.TabsViewModel viewModel = DataContext as ViewModels.TabsViewModel;

            if (viewModel != null)
            {
                // The selected tab's tag is passed to the model before the navigate command runs.
                viewModel.SelectedValue = SelectedTab.CommandArgument;
                viewModel.NavigateToContentCommand.Execute(null);
            }
        }
        #endregion ASP.NET overriden members

        #region Private Members
        private void RegisterClientScripts()
        {
            // Keyed to the Page type so the script tag is emitted only once even if several tab
            // strips are on the page.
            this.Page.ClientScript.RegisterStartupScript(
                typeof(Page),
                "Tabs.js",
                "<script src=\"" + HttpUtility.HtmlAttributeEncode(PathUtil.SharedResourcesVirtualPath + @"Components/WorkflowExplorer/JavaScript/Tabs.js") + "\" type=\"text/javascript\"></script>",
                false);
        }

        private void PopulateTabs()
        {
            TabStripItemCollection tabItems = Tabs;
            tabItems.Clear();
            if (model != null)
            {
                if (model.Tabs != null)
                {
                    for (int i = 0; i < model.Tabs.Count; i++)
                    {
                        Models.TabData tab = model.Tabs[i];
                        TabStripItem tabItem = new TabStripItem();
                        // Each item is added before its properties are set, so it is already in
                        // the collection when they are assigned.
                        tabItems.Add(tabItem);
                        tabItem.Selected = tab.Selected;
                        tabItem.ID = "t" + i.ToString(NumberFormatInfo.InvariantInfo);
                        tabItem.Text = Sequence.Web.Security.AntiXss.HtmlEncode(tab.LocalizedName);
                        tabItem.CommandArgument = tab.Tag;
                        tabItem.CausesValidation = false;
                    }
                }
            }

            ItemsCount = tabItems.Count;
        }
        #endregion
    }
}
