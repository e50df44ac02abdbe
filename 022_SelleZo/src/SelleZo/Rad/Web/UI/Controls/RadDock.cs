/*
 * Sets up a dock's content panel and its move, resize and collapse settings. The panel is created
 * in CreateChildControls, and the ContentContainer getter calls EnsureChildControls first, so
 * reading it always returns the panel even before the page builds child controls. The settings
 * live in ViewState.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A dock's content and how it is moved, resized and collapsed.</summary>
    public partial class RadDock
    {
        private Panel contentContainer;

        /// <summary>The dock's content, instantiated in ContentContainer.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadDock))]
        public ITemplate ContentTemplate { get; set; }

        /// <summary>The panel that holds the dock's content.</summary>
        [Browsable(false)]
        public Panel ContentContainer
        {
            get
            {
                EnsureChildControls();
                return contentContainer;
            }
        }

        protected override void CreateChildControls()
        {
            // The base children are created first, so the content panel comes after them in
            // Controls.
            base.CreateChildControls();
            contentContainer = new Panel();
            if (ContentTemplate != null)
            {
                ContentTemplate.InstantiateIn(contentContainer);
                // Without a ContentTemplate, the panel is still created and returned by
                // ContentContainer, but it is never added to Controls and so is not rendered.
                Controls.Add(contentContainer);
            }
        }

        public virtual DockMode DockMode
        {
            // An unset value reads as the enum member whose value is 0.
            get { return GetViewStateValue("DockMode", default(DockMode)); }
            set { ViewState["DockMode"] = value; }
        }

        public virtual DockHandle DockHandle
        {
            get { return GetViewStateValue("DockHandle", default(DockHandle)); }
            set { ViewState["DockHandle"] = value; }
        }

        public virtual bool Resizable
        {
            get { return GetViewStateValue("Resizable", false); }
            set { ViewState["Resizable"] = value; }
        }

        public virtual bool Collapsed
        {
            get { return GetViewStateValue("Collapsed", false); }
            set { ViewState["Collapsed"] = value; }
        }
    }
}
