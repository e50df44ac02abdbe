/*
 * Builds one category tab of a toolbox: a radio input, a clickable header with an icon and label,
 * and a container holding its ToolboxItem children. Children come from markup through
 * AddParsedSubObject, which accepts only ToolboxItems and skips literal text. On postback, the
 * item count saved in view state lets CreateChildControls rebuild that many empty items so their
 * own state can be restored into them. The icon URL uses the id of the parent ToolboxContainer, so
 * the tab must sit directly inside one.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    using SelleZo.Sequence.Web.Security;
    
    [ParseChildren(typeof(ToolboxItem))]
    public class ToolboxTab : CompositeControl
    {
        /// <summary>
        /// Number of items restored from view state; it stays zero on a first request, which sends
        /// CreateChildControls down the base path.
        /// </summary>
        private int tabItemsCount;

        public ToolboxTab()
        {

        }

        public string Category
        {
            get { return ViewState.Get("Category", (string)null); }
            set { ViewState.Set("Category", value); }
        }

        public bool Active
        {
            get { return ViewState.Get("Active", false); }
            set { ViewState.Set("Active", value); }
        }
        [Obsolete]
        public bool Expanded
        {
            get { return ViewState.Get("Expanded", true); }
            set { ViewState.Set("Expanded", value); }
        }
        [Obsolete]
        public bool ShowExpandIcon
        {
            get { return ViewState.Get("ShowExpandIcon", true); }
            set { ViewState.Set("ShowExpandIcon", value); }
        }
        public bool IsCancellable
        {
            get { return ViewState.Get("IsCancellable", true); }
            set { ViewState.Set("IsCancellable", value); }
        }

        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [Browsable(false)]
        public virtual ToolboxItemCollection Items
        {
            // The cast holds because CreateControlCollection supplies a ToolboxItemCollection.
            get { return (ToolboxItemCollection)Controls; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override string TagName
        {
            get { return "div"; }
        }

        /// <summary>
        /// Throws InvalidCastException when the parent is not a ToolboxContainer.
        /// </summary>
        string ToolboxId { get { return ((ToolboxContainer)Parent).ToolboxId; } }

        protected override void CreateChildControls()
        {

            // Clearing first means the rebuilt list holds exactly tabItemsCount items.
            Controls.Clear();

            if (tabItemsCount == 0)
            {
                base.CreateChildControls();
            }
            else
            {
                // Example: three items saved on the previous request give three blank ToolboxItems
                // here, which are filled in when their view state loads.
                for (int index = 0; index < tabItemsCount; index++)
                {
                    ToolboxItem tabItem = new ToolboxItem();

                    Items.Add(tabItem);
                }
            }


        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] myState = (object[])savedState;
                base.LoadViewState(myState[0]);
                // Slot 0 holds the base state and slot 1 the item count, in the order
                // SaveViewState writes them.
                tabItemsCount = (int)myState[1];
            }
        }

        protected override object SaveViewState()
        {
            object[] baseState = new object[2];

            baseState[0] = base.SaveViewState();
            baseState[1] = this.Controls.Count;
            return baseState;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {           
            string categoryAttribute = HttpUtility.HtmlAttributeEncode(Category);
            // Every tab writes a radio named "categories", so the tabs on a page form one group
            // and at most one can be checked.
            if (this.Active)
                writer.Write("<input type=\"radio\" name=\"categories\" id=\"" + categoryAttribute + "\" checked>");
            else
                writer.Write("<input type=\"radio\" name=\"categories\" id=\"" + categoryAttribute + "\">");
            // The label's for attribute points at the radio's id, and the category is URL-encoded
            // for the icon query string and HTML-encoded for the label text.
            writer.Write("<div class=\"toolboxCategory\" onclick=\"ActivateToolboxCategory(this);return false;\"><img src=\"" + System.Web.VirtualPathUtility.ToAbsolute("~/Web/UI/Shell/ToolboxImageHandler.ashx?toolboxId=" + ToolboxId + "&categoryName=" + AntiXss.UrlEncode(Category)) + "\"/><label for=\"" + categoryAttribute + "\">" + HttpUtility.HtmlEncode(Category) + "</label></div>");
            writer.Write("<div class=\"toolboxCategoryItems\">");
            base.RenderContents(writer);
            writer.Write("</div>");
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // Assigns the toolboxCategoryTab class only when no class was set.
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "toolboxCategoryTab";

            base.Render(writer);
        }

        protected override ControlCollection CreateControlCollection()
        {
            return new ToolboxItemCollection(this);
        }

        protected override void AddParsedSubObject(object obj)
        {

            if (obj is ToolboxItem)
            {
                Controls.Add((ToolboxItem)obj);
            }
            else
            {
                // We don't want to process Literals because they may be new lines
                if (!(obj is LiteralControl))
                {
                    // Any other control type found in markup stops parsing with an HttpException.
                    throw new HttpException(string.Format("ToolboxTab cannot have children of type '{0}'.  It can only have children of type ToolboxItem.", obj.GetType().Name));
                }
            }
        }

    }
}
