/*
 * Supplies the smart-tag actions for a layout column: split it to the right or left, and add a row
 * above or below when the column sits inside a row. GetSortedActionItems rebuilds the items on
 * each call and disables the split items when CanSplitColumn fails. SplitColumn reads the
 * element's class attribute and finds every sqf-col-{screen}-{n} token. It inserts a sibling div
 * whose widths are each halved and rounded down, then gives the original the rounded-up halves.
 */
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Forms.Design.Html;

namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class ColumnHtmlElementActionList : DesignerActionList
    {
        private HtmlElement htmlElement;

        internal ColumnHtmlElementActionList(HtmlElement htmlElement)
            : base(htmlElement)
        {
            this.htmlElement = htmlElement;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // Create the collection.
            string category = "Column Editing";
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

            // Create action items that use a method and that include category and description information.
            DesignerActionMethodItem splitRight = new DesignerActionMethodItem(this, "SplitRight", "Split Right", category, "SplitRight", false);
            DesignerActionMethodItem splitLeft = new DesignerActionMethodItem(this, "SplitLeft", "Split Left", category, "SplitLeft", false);

            // Add the action items to the collection.
            actionItems.Add(splitRight);
            actionItems.Add(splitLeft);

            // Disable 'Split' items if can't split
            if (!CanSplitColumn())
            {
                // The split items stay in the list but are greyed out when the class has no column
                // token, or when any token has width 1, which cannot be halved into two non-empty
                // spans.
                splitRight.Properties["Disabled"] = true;
                splitLeft.Properties["Disabled"] = true;
            }

            // Unlike the split items, the row items are left out entirely, not disabled, when the
            // parent is not a row.
            if (GetRowHtmlElement() != null)
            {
                actionItems.Add(new DesignerActionMethodItem(this, "AddRowAbove", "Add Row Above", category, "Add Row Above", false));
                actionItems.Add(new DesignerActionMethodItem(this, "AddRowBelow", "Add Row Below", category, "Add Row Below", false));
            }

            foreach (DesignerActionItem item in actionItems)
            {
                // Properties.Add throws on a duplicate key, but every item here is created in this
                // call, so the key is never already present.
                item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            // Return the collection.
            return actionItems;
        }

        public void SplitRight()
        {
            SplitColumn(FormElementLocation.After);
        }

        public void SplitLeft()
        {
            SplitColumn(FormElementLocation.Before);
        }

        public void AddRowAbove()
        {
            HtmlElement htmlElement = GetRowHtmlElement();
            if (htmlElement != null)
            {
                FormDocumentDesignerHelper.AddRowAboveByColumn(this.htmlElement, htmlElement);
            }
        }

        public void AddRowBelow()
        {
            HtmlElement htmlElement = GetRowHtmlElement();
            if (htmlElement != null)
            {
                FormDocumentDesignerHelper.AddRowBelowByColumn(this.htmlElement, htmlElement);
            }
        }

        /// <summary>
        /// Returns the parent's element only when the parent's designer is an HtmlElementDesigner
        /// that carries the row extension. It returns null when there is no parent, when the
        /// designer is another type, or when the designer has no extensions.
        /// </summary>
        private HtmlElement GetRowHtmlElement()
        {
            IFormElement parent = htmlElement.FormElement.Parent;
            if (parent != null)
            {
                HtmlElementDesigner designer = parent.Designer as HtmlElementDesigner;
                if (designer != null && designer.HasExtensions && designer.Extensions.Contains<RowHtmlElementDesignerExtension>())
                {
                    return designer.HtmlElement;
                }
            }
            return null;
        }

        private void SplitColumn(FormElementLocation location)
        {
            string @class;
            MatchCollection matches;
            // The out values come from the same test that decides whether the split is allowed, so
            // a split never runs on a class the menu would have disabled.
            if (CanSplitColumn(out @class, out matches))
            {
                HtmlElementDesigner designer = htmlElement.Designer;
                FormDocumentDesigner documentDesigner = htmlElement.Designer.RootDesigner;

                IFormDocumentChangeService fdcs = (IFormDocumentChangeService)documentDesigner.DesignerHost.GetService(typeof(IFormDocumentChangeService));

                string newClass = @class;

                // Each token is handled the same way. For "sqf-col-xs-7 sqf-col-md-12", the new
                // element gets "sqf-col-xs-3 sqf-col-md-6" and the original keeps "sqf-col-xs-4
                // sqf-col-md-6".
                foreach (Match match in matches)
                {
                    string value = match.Groups["class"].Value;
                    string screen = match.Groups["screen"].Value;

                    // parse
                    int width = int.Parse(match.Groups["value"].Value, System.Globalization.CultureInfo.InvariantCulture);

                    string prefix = "sqf-col-" + screen + "-";
                    // Integer division floors, so the new element takes the smaller half: 7 gives
                    // 3.
                    int oldSpanSize = width / 2;
                    newClass = newClass.Replace(value, prefix + oldSpanSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // For an odd width the spare unit goes to the original, so the two spans still
                    // add up to the old width (3 + 4 = 7).
                    if (((width % 2) != 0))
                    {
                        oldSpanSize++;
                    }
                    @class = @class.Replace(value, prefix + oldSpanSize.ToString(System.Globalization.CultureInfo.InvariantCulture));                    
                }

                // newClass is the whole class string with only the column tokens rewritten, so any
                // other classes on the original are copied onto the new div too.
                string text = "<div class=\"" + newClass + "\"></div>";
                // The new div is placed after the original for SplitRight and before it for
                // SplitLeft, relative to the designer's Id.
                documentDesigner.AddElementsToDocument(text, string.Empty, 0, designer.Id, location);
                // The original is narrowed only after the insert.
                designer.SetClass(@class);
            }
        }

        private bool CanSplitColumn()
        {
            string @class;
            MatchCollection matches;
            return CanSplitColumn(out @class, out matches);
        }

        private bool CanSplitColumn(out string @class, out MatchCollection matches)
        {
            matches = null;
            // The class attribute is the only input. A null or empty value skips matching and
            // falls through to false.
            @class = htmlElement.FormElement.GetAttribute("class");
            if (!string.IsNullOrEmpty(@class))
            {
                matches = CompiledLayoutRegex.ColumnRegex.Matches(@class);
                if (matches.Count > 0)
                {
                    // A width of exactly 1 on any screen blocks the split, even if other screens
                    // could be halved.
                    foreach (Match match in CompiledLayoutRegex.ColumnRegex.Matches(@class))
                    {
                        if (match.Groups["value"].Value == "1")
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
