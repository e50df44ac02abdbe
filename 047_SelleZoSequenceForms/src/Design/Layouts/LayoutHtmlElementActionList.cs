namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.ComponentModel.Design;

    using SelleZo.Sequence.Forms.Design.Html;

    /// <summary>
    /// A list of action items, used by a designer, which enables the configuration of a layout element.
    /// </summary>
    internal sealed class LayoutHtmlElementActionList : DesignerActionList
    {
        // Default ctor.
        public LayoutHtmlElementActionList(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        /// <summary>
        /// Returns the collection of <see cref='DesignerActionItem'/> objects contained in the list.
        /// </summary>
        /// <returns>A <see cref='DesignerActionItem'/> array that contains the items in this list.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var category = "Layout Editing";
            var items = new DesignerActionItemCollection();

            // The node tree is rebuilt on each call so the header and footer items follow the
            // current document.
            var layoutNode = new LayoutHtmlElementNode((HtmlElement)this.Component);

            // A header can be added only once; the item disappears while one exists.
            if (!layoutNode.HasHeader)
            {
                items.Add(new DesignerActionMethodItem(this, "AddHeader", "Add Header", category, "Add Header", false));
            }

            items.Add(new DesignerActionMethodItem(this, "AddOneColumnSection", "Add Section", category, "Add Section", false));
            items.Add(new DesignerActionMethodItem(this, "AddPlaceHolder", "Add PlaceHolder", category, "Add PlaceHolder", false));
            
            // A footer can be added only once; the item disappears while one exists.
            if (!layoutNode.HasFooter)
            {
                items.Add(new DesignerActionMethodItem(this, "AddFooter", "Add Footer", category, "Add Footer", false));
            }

            foreach (DesignerActionItem actionItem in items)
            {
                // Every item is flagged with the wrapper's safe-item key; new items must be added
                // before this loop to get the flag.
                actionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return items;
        }

        /// <summary>
        /// Adds a header.
        /// </summary>
        public void AddHeader()
        {
            FormDocumentDesignerHelper.AddHeader((HtmlElement)this.Component);
        }

        /// <summary>
        /// Adds one column section.
        /// </summary>
        public void AddOneColumnSection()
        {
            FormDocumentDesignerHelper.AddOneColumnSection((HtmlElement)this.Component);
        }

        /// <summary>
        /// Adds two column section.
        /// </summary>
        public void AddTwoColumnSection()
        {
            // No menu item calls this method, since GetSortedActionItems lists only the one-column
            // section.
            FormDocumentDesignerHelper.AddTwoColumnSection((HtmlElement)this.Component);
        }

        /// <summary>
        /// Adds a place holder.
        /// </summary>
        public void AddPlaceHolder()
        {
            FormDocumentDesignerHelper.AddPlaceHolder((HtmlElement)this.Component);
        }

        /// <summary>
        /// Adds a footer.
        /// </summary>
        public void AddFooter()
        {
            FormDocumentDesignerHelper.AddFooter((HtmlElement)this.Component);
        }
    }
}
