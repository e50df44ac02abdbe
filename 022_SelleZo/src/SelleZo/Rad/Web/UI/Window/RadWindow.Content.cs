using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The window's own content (instead of the page at NavigateUrl) and whether it sizes to it.</summary>
    public partial class RadWindow
    {
        private Panel contentContainer;

        /// <summary>The window's content, instantiated in ContentContainer.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadWindow))]
        public ITemplate ContentTemplate { get; set; }

        /// <summary>The panel that holds the window's content.</summary>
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
            base.CreateChildControls();
            contentContainer = new Panel();
            if (ContentTemplate != null)
            {
                ContentTemplate.InstantiateIn(contentContainer);
                Controls.Add(contentContainer);
            }
        }

        public virtual bool AutoSize
        {
            get { return GetViewStateValue("AutoSize", false); }
            set { ViewState["AutoSize"] = value; }
        }
    }
}
