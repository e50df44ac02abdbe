/*
 * Wraps a GridTableView so that the grid designer can edit one table view through the same
 * EditObject members it uses for a whole RadGrid. Each member reads or writes the wrapped view's
 * own property. Nothing is copied or cached, so a change made through the adapter reaches the view
 * at once and needs no commit step. DataKeyNames is the one member reached by name through the
 * view's type descriptor rather than by a direct property call.
 */
namespace SelleZo.Rad.Web.Design {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;

    // The View got the common properties and the EditObject abstraction Pattern is applicable.
    internal class EditObjectFromDataView : EditObject {
        /// <summary>
        /// This is the view that every member forwards to. It is set once by the constructor and
        /// never replaced. A null view is not rejected here, so the first member access would throw
        /// NullReferenceException.
        /// </summary>
        private GridTableView wrapped;
        /// <summary>
        /// Holds only a reference to the view. The view's state stays on the view and is not copied
        /// into the adapter.
        /// </summary>
        public EditObjectFromDataView(GridTableView toWrap) {
            this.wrapped = toWrap;
        }

        #region Implementation of EditObject
        /// <summary>
        /// Returns the wrapped GridTableView itself, not this adapter, for callers that need the
        /// underlying control.
        /// </summary>
        public override System.Web.UI.Control Instance {
            get {
                return this.wrapped;
            }
        }
        public override bool ShowHeader {
            get {
                return this.wrapped.ShowHeader;
            }
            set {
                this.wrapped.ShowHeader = value;
            }
        }
        public override bool ShowFooter {
            get {
                return this.wrapped.ShowFooter;
            }
            set {
                this.wrapped.ShowFooter = value;
            }
        }
        public override bool AllowPaging {
            get {
                return this.wrapped.AllowPaging;
            }
            set {
                this.wrapped.AllowPaging = value;
            }
        }
        public override bool AllowSorting {
            get {
                return this.wrapped.AllowSorting;
            }
            set {
                this.wrapped.AllowSorting = value;
            }
        }
        /// <summary>
        /// This member has no setter. The caller gets the view's pager style object and changes it
        /// in place.
        /// </summary>
        public override GridPagerStyle PagerStyle {
            get {
                return this.wrapped.PagerStyle;
            }
        }
        public override bool AllowCustomPaging {
            get {
                return this.wrapped.AllowCustomPaging;
            }
            set {
                this.wrapped.AllowCustomPaging = value;
            }
        }
        /// <summary>
        /// The value passes to the view unchecked, so any range rule for the page size comes from
        /// the view's own setter.
        /// </summary>
        public override int PageSize {
            get {
                return this.wrapped.PageSize;
            }
            set {
                this.wrapped.PageSize = value;
            }
        }
        public override int CellPadding {
            get {
                return this.wrapped.CellPadding;
            }
            set {
                this.wrapped.CellPadding = value;
            }
        }
        public override int CellSpacing {
            get {
                return this.wrapped.CellSpacing;
            }
            set {
                this.wrapped.CellSpacing = value;
            }
        }
        public override GridLines GridLines {
            get {
                return this.wrapped.GridLines;
            }
            set {
                this.wrapped.GridLines = value;
            }
        }
        public override Color BorderColor {
            get {
                return this.wrapped.BorderColor;
            }
            set {
                this.wrapped.BorderColor = value;
            }
        }
        public override Unit BorderWidth {
            get {
                return this.wrapped.BorderWidth;
            }
            set {
                this.wrapped.BorderWidth = value;
            }
        }
        public override bool AutoGenerateColumns {
            get {
                return this.wrapped.AutoGenerateColumns;
            }
            set {
                this.wrapped.AutoGenerateColumns = value;
            }
        }
        /// <summary>
        /// Returns the view's own column collection. Adding or removing columns through it changes
        /// the view directly.
        /// </summary>
        public override GridColumnCollection Columns {
            get {
                return this.wrapped.Columns;
            }
        }
        public override string DataMember {
            get {
                return this.wrapped.DataMember;
            }
            set {
                this.wrapped.DataMember = value;
            }
        }
        public override bool AllowFilteringByColumn {
            get {
                return this.wrapped.AllowFilteringByColumn;
            }
            set {
                this.wrapped.AllowFilteringByColumn = value;
            }
        }
        public override bool AllowMultiColumnSorting {
            get {
                return this.wrapped.AllowMultiColumnSorting;
            }
            set {
                this.wrapped.AllowMultiColumnSorting = value;
            }
        }
        /// <summary>
        /// Reads and writes go through the PropertyDescriptor found under the name DataKeyNames.
        /// The property's type converter turns the stored value into one string, and ConvertFrom
        /// turns a string back. The RadGrid adapter, by contrast, writes its string unconverted. If
        /// the view had no property of that name, the indexer would return null and both accessors
        /// would throw.
        /// </summary>
        public override string DataKeyNames {
            get {
                PropertyDescriptor dataKeysDescr = TypeDescriptor.GetProperties(this.wrapped)["DataKeyNames"];
                return (string)dataKeysDescr.Converter.ConvertTo(dataKeysDescr.GetValue(this.wrapped), typeof(string));
            }
            set {
                PropertyDescriptor dataKeysDescr = TypeDescriptor.GetProperties(this.wrapped)["DataKeyNames"];
                dataKeysDescr.SetValue(this.wrapped, dataKeysDescr.Converter.ConvertFrom(value));
            }
        }
        /// <summary>
        /// All the style members have no setter and return the view's own Style objects. Setting
        /// fields on the returned object restyles the view without any further call.
        /// </summary>
        public override System.Web.UI.WebControls.Style ControlStyle {
            get {
                return this.wrapped.ControlStyle;
            }
        }
        public override System.Web.UI.WebControls.Style HeaderStyle {
            get {
                return this.wrapped.HeaderStyle;
            }
        }
        public override System.Web.UI.WebControls.Style FooterStyle {
            get {
                return this.wrapped.FooterStyle;
            }
        }
        public override System.Web.UI.WebControls.Style ItemStyle {
            get {
                return this.wrapped.ItemStyle;
            }
        }
        public override System.Web.UI.WebControls.Style AlternatingItemStyle {
            get {
                return this.wrapped.AlternatingItemStyle;
            }
        }
        public override System.Web.UI.WebControls.Style SelectedItemStyle {
            get {
                return this.wrapped.SelectedItemStyle;
            }
        }
        public override System.Web.UI.WebControls.Style EditItemStyle {
            get {
                return this.wrapped.EditItemStyle;
            }
        }
        public override System.Web.UI.WebControls.Style GroupHeaderItemStyle {
            get {
                return this.wrapped.GroupHeaderItemStyle;
            }
        }
        #endregion
    }
}
