/*
 * Wraps a RadGrid so that the designer can edit a whole grid through the same EditObject members
 * it uses for a single table view. Most members forward directly to the grid's own property and
 * return its live objects, so writes take effect on the grid at once. AllowMultiColumnSorting is
 * the exception: both of its accessors throw NotSupportedException, so shared editor code must not
 * touch it through this adapter.
 */
namespace SelleZo.Rad.Web.Design {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;

    internal class EditObjectFromRadGrid : EditObject {
        /// <summary>
        /// This is the grid that every member forwards to. It is assigned once in the constructor
        /// and never checked for null.
        /// </summary>
        private RadGrid wrapped;
        public EditObjectFromRadGrid(RadGrid toWrap) {
            wrapped = toWrap;
        }

        #region Implementation of EditObject
        /// <summary>
        /// Exposes the RadGrid itself rather than the adapter.
        /// </summary>
        public override System.Web.UI.Control Instance {
            get {
                return wrapped;
            }
        }
        public override bool ShowHeader {
            get {
                return wrapped.ShowHeader;
            }
            set {
                wrapped.ShowHeader = value;
            }
        }
        public override bool ShowFooter {
            get {
                return wrapped.ShowFooter;
            }
            set {
                wrapped.ShowFooter = value;
            }
        }
        public override bool AllowSorting {
            get {
                return wrapped.AllowSorting;
            }
            set {
                wrapped.AllowSorting = value;
            }
        }
        public override bool AllowPaging {
            get {
                return wrapped.AllowPaging;
            }
            set {
                wrapped.AllowPaging = value;
            }
        }
        /// <summary>
        /// This member has no setter. The grid's pager style object is returned so that the caller
        /// can edit it in place.
        /// </summary>
        public override GridPagerStyle PagerStyle {
            get {
                return wrapped.PagerStyle;
            }
        }
        public override bool AllowCustomPaging {
            get {
                return wrapped.AllowCustomPaging;
            }
            set {
                wrapped.AllowCustomPaging = value;
            }
        }
        /// <summary>
        /// The page size passes to the grid unchecked, so any range rule is enforced by the grid.
        /// </summary>
        public override int PageSize {
            get {
                return wrapped.PageSize;
            }
            set {
                wrapped.PageSize = value;
            }
        }
        public override int CellPadding {
            get {
                return wrapped.CellPadding;
            }
            set {
                wrapped.CellPadding = value;
            }
        }
        public override int CellSpacing {
            get {
                return wrapped.CellSpacing;
            }
            set {
                wrapped.CellSpacing = value;
            }
        }
        public override System.Web.UI.WebControls.GridLines GridLines {
            get {
                return this.wrapped.GridLines;
            }
            set {
                this.wrapped.GridLines = value;
            }
        }
        public override Color BorderColor {
            get {
                return wrapped.BorderColor;
            }
            set {
                wrapped.BorderColor = value;
            }
        }
        public override Unit BorderWidth {
            get {
                return wrapped.BorderWidth;
            }
            set {
                wrapped.BorderWidth = value;
            }
        }
        public override bool AutoGenerateColumns {
            get {
                return wrapped.AutoGenerateColumns;
            }
            set {
                wrapped.AutoGenerateColumns = value;
            }
        }
        /// <summary>
        /// Returns the grid's own column collection, so edits to it act on the grid directly.
        /// </summary>
        public override GridColumnCollection Columns {
            get {
                return wrapped.Columns;
            }
        }
        public override string DataMember {
            get {
                return wrapped.DataMember;
            }
            set {
                wrapped.DataMember = value;
            }
        }
        public override bool AllowFilteringByColumn {
            get {
                return wrapped.AllowFilteringByColumn;
            }
            set {
                wrapped.AllowFilteringByColumn = value;
            }
        }
        /// <summary>
        /// The table-view adapter forwards this member, but here both accessors throw
        /// NotSupportedException. A read therefore raises an exception instead of returning false.
        /// </summary>
        public override bool AllowMultiColumnSorting {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// The read converts the current value with the property's own type converter; the write
        /// stores the string as given with no conversion.
        /// </summary>
        public override string DataKeyNames {
            get {
                // The descriptor is looked up by name on each access. Its converter turns the
                // current value into a single string.
                PropertyDescriptor dataKeysDescr = TypeDescriptor.GetProperties(wrapped)["DataKeyNames"];
                return (string)dataKeysDescr.Converter.ConvertTo(dataKeysDescr.GetValue(wrapped), typeof(string));
            }
            set {
                // If the grid had no property named DataKeyNames, the indexer would return null
                // and this call would throw NullReferenceException.
                TypeDescriptor.GetProperties(wrapped)["DataKeyNames"].SetValue(wrapped, value);
            }
        }
        /// <summary>
        /// The style members return the grid's own Style objects, so changing a field on a returned
        /// object restyles the grid immediately.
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
