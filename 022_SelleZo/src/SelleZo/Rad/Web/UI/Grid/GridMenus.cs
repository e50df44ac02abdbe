/*
 * Builds the grid's menus as server controls that render their items as nested HTML lists. Each
 * menu item renders itself as an li element, and any sub-items become a nested ul inside it, so
 * the item tree becomes nested lists. The context menu owns the root collection, can fill it from
 * a data source when bound, and adds its client-click handler name as a data attribute. The filter
 * and header menus, a check-list template, and the group panel build on this. The group panel
 * reads and changes the master table's group-by expressions in place, then binds the table again.
 */
using System;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An entry of a menu: text, value, its own attributes and sub-items.</summary>
    public class RadMenuItem
    {
        /// <summary>
        /// The StateBag is created with case-insensitive keys, so attribute names that differ only
        /// in case refer to the same entry.
        /// </summary>
        private readonly System.Web.UI.AttributeCollection attributes = new System.Web.UI.AttributeCollection(new StateBag(true));
        /// <summary>
        /// Stays null until Items is first read, and Render checks this field rather than the
        /// property, so rendering never creates an empty collection.
        /// </summary>
        private RadMenuItemCollection items;

        public RadMenuItem()
        {
            // Every item posts back by default; the text-only constructor chains here, so it gets
            // the same default.
            PostBack = true;
        }

        public RadMenuItem(string text)
            : this()
        {
            Text = text;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public string ID { get; set; }
        public string CssClass { get; set; }
        public bool PostBack { get; set; }
        public ITemplate Template { get; set; }

        public System.Web.UI.AttributeCollection Attributes
        {
            get { return attributes; }
        }

        public RadMenuItemCollection Items
        {
            get { return items ?? (items = new RadMenuItemCollection()); }
        }

        /// <summary>
        /// AddAttribute applies to the next tag opened, so the class is queued before the li
        /// begins. A template replaces the span entirely, and sub-items render as a ul inside the
        /// same li.
        /// </summary>
        internal void Render(HtmlTextWriter writer, Control container)
        {
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (Template != null)
            {
                PlaceHolder holder = new PlaceHolder();
                Template.InstantiateIn(holder);
                holder.RenderControl(writer);
            }
            else
            {
                // A null value or null text is written as empty, and the text is HTML-encoded.
                writer.AddAttribute("data-value", Value ?? string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(Text ?? string.Empty);
                writer.RenderEndTag();
            }
            if (items != null && items.Count > 0)
            {
                items.Render(writer, container);
            }
            writer.RenderEndTag();
        }
    }

    public class RadMenuItemCollection : Collection<RadMenuItem>
    {
        /// <summary>
        /// Always writes the ul, even when the collection is empty.
        /// </summary>
        internal void Render(HtmlTextWriter writer, Control container)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadMenuItem item in this)
            {
                item.Render(writer, container);
            }
            writer.RenderEndTag();
        }
    }

    public class RadMenuEventArgs : EventArgs
    {
        public RadMenuEventArgs(RadMenuItem item)
        {
            Item = item;
        }

        public RadMenuItem Item { get; private set; }
    }

    public delegate void RadMenuEventHandler(object sender, RadMenuEventArgs e);

    /// <summary>A menu shown on demand next to an element, rendered as nested lists.</summary>
    public class RadContextMenu : RadMenu
    {
        private readonly RadMenuItemCollection items = new RadMenuItemCollection();
        private readonly ContextMenuTargetCollection targets = new ContextMenuTargetCollection();

        /// <summary>The elements the menu opens on.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContextMenuTargetCollection Targets
        {
            get { return targets; }
        }

        public RadMenuItemCollection Items
        {
            get { return items; }
        }

        public bool ClickToOpen { get; set; }
        public bool EnableAutoScroll { get; set; }

        /// <summary>The records DataBind makes the menu's items of.</summary>
        public object DataSource { get; set; }

        /// <summary>The record field an item's text is read from; empty: the record's text.</summary>
        public string DataTextField { get; set; }

        /// <summary>The record field an item's value is read from; empty: the item's text.</summary>
        public string DataValueField { get; set; }

        /// <summary>Adds one item per record of the data source.</summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            // Anything that is not enumerable, null included, adds no items. Items already present
            // are kept, and each bind appends to them.
            var records = DataSource as System.Collections.IEnumerable;
            if (records == null)
            {
                return;
            }
            foreach (object record in records)
            {
                // Example: with both fields empty, the record "Red" gives text "Red" and value
                // "Red". With DataTextField "Name", the text comes from DataBinder.Eval(record,
                // "Name").
                string text = string.IsNullOrEmpty(DataTextField) ? Convert.ToString(record) : Convert.ToString(DataBinder.Eval(record, DataTextField));
                string value = string.IsNullOrEmpty(DataValueField) ? text : Convert.ToString(DataBinder.Eval(record, DataValueField));
                items.Add(new RadMenuItem(text) { Value = value });
            }
        }

        /// <summary>Name of the client function called before an item's click is handled.</summary>
        public virtual string OnClientItemClicking
        {
            // Read from view state with an empty string as the fallback, so an unset value adds no
            // attribute at render time.
            get { return GetViewStateValue("OnClientItemClicking", string.Empty); }
            set { ViewState["OnClientItemClicking"] = value; }
        }

        public event RadMenuEventHandler ItemClick;

        /// <summary>
        /// Raises ItemClick only when at least one handler is attached.
        /// </summary>
        protected virtual void OnItemClick(RadMenuEventArgs e)
        {
            if (ItemClick != null)
            {
                ItemClick(this, e);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            items.Render(writer, this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The merged class is written back into CssClass before the base call, so the base
            // renders the combined class.
            CssClass = SkinnedControlHelper.FormatCssClass("RadMenu RadMenu_Context", CssClass);
            if (!string.IsNullOrEmpty(OnClientItemClicking))
                writer.AddAttribute("data-onclientitemclicking", OnClientItemClicking);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>The grid's filter menu: one item per filter function.</summary>
    public class GridFilterMenu : RadContextMenu
    {
        private readonly RadGrid owner;

        public GridFilterMenu(RadGrid owner)
        {
            this.owner = owner;
        }
    }

    /// <summary>The menu on a column header: sort ascending, descending or not at all.</summary>
    public partial class GridHeaderContextMenu : RadContextMenu
    {
        private readonly RadGrid owner;

        public GridHeaderContextMenu(RadGrid owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Clears the collection first, so calling it again does not duplicate entries. A click
        /// handler sees SortAsc, SortDesc or SortNone as the item's Value.
        /// </summary>
        internal void GenerateMenuItems()
        {
            Items.Clear();
            Items.Add(new RadMenuItem("Sort Ascending") { Value = "SortAsc" });
            Items.Add(new RadMenuItem("Sort Descending") { Value = "SortDesc" });
            Items.Add(new RadMenuItem("Clear Sorting") { Value = "SortNone" });
        }
    }

    /// <summary>The check list of a column's distinct values in the filter menu.</summary>
    internal class ListBoxMenuTemplate : ITemplate
    {
        private readonly RadGrid owner;
        private readonly bool isHeaderContextMenu;

        public ListBoxMenuTemplate(RadGrid owner, bool isHeaderContextMenu)
        {
            this.owner = owner;
            this.isHeaderContextMenu = isHeaderContextMenu;
        }

        /// <summary>
        /// Each call adds one empty CheckBoxList to the container; its items are not filled here.
        /// </summary>
        public void InstantiateIn(Control container)
        {
            CheckBoxList list = new CheckBoxList();
            list.ID = isHeaderContextMenu ? "rghcCheckList" : "rfltCheckList";
            list.CssClass = "rgCheckList";
            container.Controls.Add(list);
        }
    }

    /// <summary>Panel where the grid's group-by expressions are shown and changed.</summary>
    public class GridGroupPanel : WebControl
    {
        /// <summary>
        /// Null until InitializeIn or Swap sets it. Expressions throws while it is null, and
        /// RenderContents returns early instead.
        /// </summary>
        private RadGrid owner;

        public GridGroupPanel()
            : base(HtmlTextWriterTag.Div)
        {
        }

        private GridGroupByExpressionCollection Expressions
        {
            get { return owner.MasterTableView.GroupByExpressions; }
        }

        internal void InitializeIn(RadGrid grid, bool designMode)
        {
            owner = grid;
            // The panel shows only when there are expressions, or always in design mode.
            Visible = Expressions.Count > 0 || designMode;
        }

        /// <summary>Removes the expression with the given text and binds again.</summary>
        internal void Ungroup(string expressionText)
        {
            // Returns right after the removal, so only the first match is removed and the loop
            // does not continue over the changed collection. When nothing matches, there is no
            // rebind.
            foreach (GridGroupByExpression expression in Expressions)
            {
                if (expression.Expression == expressionText)
                {
                    Expressions.Remove(expression);
                    owner.MasterTableView.Rebind();
                    return;
                }
            }
        }

        /// <summary>Swaps the places of two expressions given by their text.</summary>
        internal void Swap(string first, string second, RadGrid grid)
        {
            owner = grid;
            int i = -1, j = -1;
            // If a text appears more than once, the last index wins. Example: for [A, B, C],
            // Swap("A", "C") gives i=0 and j=2 and yields [C, B, A]. When first equals second, i
            // equals j and nothing moves, but the table still binds again.
            for (int k = 0; k < Expressions.Count; k++)
            {
                if (Expressions[k].Expression == first) i = k;
                if (Expressions[k].Expression == second) j = k;
            }
            if (i < 0 || j < 0)
            {
                return;
            }
            GridGroupByExpression held = Expressions[i];
            Expressions[i] = Expressions[j];
            Expressions[j] = held;
            owner.MasterTableView.Rebind();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (owner == null)
            {
                return;
            }
            foreach (GridGroupByExpression expression in Expressions)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rgGroupItem");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                // Shows the alias of the first select field when there is one, otherwise the raw
                // expression text.
                writer.WriteEncodedText(expression.SelectFields.Count > 0 ? expression.SelectFields[0].FieldAlias : expression.Expression);
                writer.RenderEndTag();
            }
        }
    }
}
