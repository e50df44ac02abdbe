/*
 * Base for widget grids that keep their settings in ViewState and pass them to a client-side grid
 * widget as named options. Every setter raises NotifyPropertyChanged only when the new value
 * differs from the current one, then stores it, so an unchanged assignment never flags an option.
 * Sort state is not stored on its own: SortField, SortDirection and SortFields are all read from
 * the Columns list on each access, with overridable defaults as the fallback. Static converters
 * turn the columns, the direction and the sort expression into script text, and OnPreRender loads
 * the shared grid script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.DataStreams.Variables;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Analytics.Queries;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Web.Security;
using SortDirection = System.Web.UI.WebControls.SortDirection;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public abstract class GridControl : WidgetControl
    {
        [WidgetOption("pageSize")]
        public int PageSize
        {
            // Falls back to 15 rows when no page size has been stored.
            get { return ViewState.Get("PageSize", 15); }
            set
            {
                // The check uses the getter value, default included, so setting 15 on a fresh
                // control raises no change notification.
                if (value != this.PageSize)
                    NotifyPropertyChanged("PageSize");

                ViewState.Set("PageSize", value);
            }
        }


        [WidgetOption("configName")]
        public string ConfigName
        {
            get { return ViewState.Get<string>("ConfigName"); }
            set
            {
                if (value != this.ConfigName)
                    NotifyPropertyChanged("ConfigName");

                ViewState.Set("ConfigName", value);
            }
        }

        [WidgetOption("defaultDateTimeFormat")]
        public string DefaultDateTimeFormat
        {
            get { return ViewState.Get("DefaultDateTimeFormat", "d"); }
            set
            {
                if (value != this.DefaultDateTimeFormat)
                    NotifyPropertyChanged("DefaultDateTimeFormat");

                ViewState.Set("DefaultDateTimeFormat", value);
            }
        }

        [WidgetOption("contextMenu")]
        public string ContextMenu
        {
            get { return ViewState.Get("ContextMenu", "default"); }
            set
            {
                if (value != this.ContextMenu)
                    NotifyPropertyChanged("ContextMenu");

                ViewState.Set("ContextMenu", value);
            }
        }

        [WidgetOption("toolbar")]
        public string ToolBar
        {
            get { return ViewState.Get("ToolBar", "default"); }
            set
            {
                if (value != this.ToolBar)
                    NotifyPropertyChanged("ToolBar");

                ViewState.Set("ToolBar", value);
            }
        }

        [WidgetOption("layout")]
        public string Layout
        {
            get { return ViewState.Get("Layout", "auto"); }
            set
            {
                if (value != this.Layout)
                    NotifyPropertyChanged("Layout");

                ViewState.Set("Layout", value);
            }
        }

        [WidgetOption("adaptive")]
        public bool Adaptive
        {
            get { return ViewState.Get("Adaptive", true); }
            set
            {
                if (value != this.Adaptive)
                    NotifyPropertyChanged("Adaptive");

                ViewState.Set("Adaptive", value);
            }
        }

        [WidgetOption("adaptiveHeight")]
        public virtual int? AdaptiveHeight
        {
            // The default is -1, not null, so assigning null on a fresh control differs from it
            // and raises a notification.
            get { return ViewState.Get("AdaptiveHeight", new int?(-1)); }
            set
            {
                if (value != this.AdaptiveHeight)
                    NotifyPropertyChanged("AdaptiveHeight");

                ViewState.Set("AdaptiveHeight", value);
            }
        }

        [WidgetOption("defaultColumnWidth")]
        public virtual int? DefaultColumnWidth
        {
            get { return ViewState.Get("DefaultColumnWidth", new int?(130)); }
            set
            {
                if (value != this.DefaultColumnWidth)
                    NotifyPropertyChanged("DefaultColumnWidth");

                ViewState.Set("DefaultColumnWidth", value);
            }
        }

        [WidgetOption("displayVariables")]
        public virtual bool DisplayVariables
        {
            get { return ViewState.Get("DisplayVariables", true); }
            set
            {
                if (value != this.DisplayVariables)
                    NotifyPropertyChanged("DisplayVariables");

                ViewState.Set("DisplayVariables", value);
            }
        }

        #region Columns
        /// <summary>
        /// The first argument is the client option name, and GetColumnsOption is the static
        /// converter that builds the script function given for it.
        /// </summary>
        [WidgetOption("LoadColumnsCompleted", "GetColumnsOption", typeof(GridControl))]
        public List<Column> Columns
        {
            get
            {
                // An empty list is created and stored on first read, or after null was set, so
                // callers always get a list that lives in ViewState.
                if (ViewState["Columns"] == null)
                {
                    var _columns = new List<Column>();
                    ViewState.Set("Columns", _columns);
                }
                return ViewState.Get<List<Column>>("Columns");
            }
            set
            {
                // The new value is compared with the stored list; if a caller changed that same
                // list in place and passes it back, ReferenceEquals makes them equal and nothing
                // is flagged.
                var _columns = this.Columns;
                if((CompareColumnsList(_columns, value) == false))
                {
                    // The three sort options are derived from Columns, so a column change flags
                    // them as well.
                    NotifyPropertyChanged("Columns");
                    NotifyPropertyChanged("SortField");
                    NotifyPropertyChanged("SortDirection");
                    NotifyPropertyChanged("sortFields");
                }
                ViewState.Set("Columns", value);
            }
        }

        #endregion

        [WidgetOption("exportable")]
        public virtual bool Exportable
        {
            get { return ViewState.Get("Exportable", true); }
            set
            {
                if (value != this.Exportable)
                    NotifyPropertyChanged("Exportable");

                ViewState.Set("Exportable", value);
            }
        }

        [WidgetOption("reorderable")]
        public virtual bool Reorderable
        {
            get { return ViewState.Get("Reorderable", true); }
            set
            {
                if (value != this.Reorderable)
                    NotifyPropertyChanged("Reorderable");

                ViewState.Set("Reorderable", value);
            }
        }

        [WidgetOption("sortField")]
        public string SortField
        {
            get
            {
                // The first column with Sort set wins here; any later sorting columns still appear
                // in SortFields.
                var sortingColumn = Columns.FirstOrDefault(c => c.Sort);
                if (sortingColumn != null)
                    return sortingColumn.Name;

                return DefaultSortField;
            }
        }

        /// <summary>
        /// Empty by default, which makes SortExpression add no fallback sort.
        /// </summary>
        protected virtual string DefaultSortField
        {
            get { return string.Empty; }
        }

        [WidgetOption("sortDirection","GetSortDirection",typeof(GridControl))]
        public SortDirection SortDirection
        {
            get
            {
                var sortingColumn = Columns.FirstOrDefault(c => c.Sort);
                if (sortingColumn != null)
                    return sortingColumn.SortDirection;

                return DefaultSortDirection;
            }
        }

        [WidgetOption("sortFields", "GetSortFieldsOption", typeof(GridControl))]    
        public SortExpression SortFields
        {
            get
            {
                return SortExpression();
            }
        }

        /// <summary>
        /// Used when no column sorts: descending unless a derived grid overrides it.
        /// </summary>
        protected virtual SortDirection DefaultSortDirection
        {
            get { return SortDirection.Descending; }
        }
        /// <summary>
        /// Turns a WebControls SortDirection into a quoted script string: Ascending gives "asc" and
        /// any other value "desc". Null is parsed as "1", which is Descending, so it also yields
        /// "desc". Enum.Parse accepts either the name or the number text, such as "Ascending" or
        /// "0".
        /// </summary>
        protected static string GetSortDirection(object direction)
        {
            return (SortDirection)Enum.Parse(typeof(SortDirection), direction == null ? "1" : direction.ToString()) == SortDirection.Ascending ? "asc".EncloseJsValueString() : "desc".EncloseJsValueString();
        }

        protected static string GetColumnsOption(object columns)
        {
            // A null or non-list argument leaves _columns null and yields a function with an empty
            // body.
            var _columns = columns as List<Column>;
            var _builder = new StringBuilder();

            // The output is script source for a client callback that reaches the grid through
            // data.context.
            _builder.Append("function( event, data ) {  \n");
            if (_columns != null)
            {
                // Columns are ordered by Index so each one moves into its slot after the lower
                // slots are set. For example, B at 0 hidden and A at 1 gives moveColumn("B",0),
                // hideColumn("B"), moveColumn("A",1).
                foreach(var column in _columns.OrderBy(c => c.Index))
                {
                    // Names are JavaScript-encoded before they go inside the double quotes.
                    _builder.AppendFormat("data.context.moveColumn(\"{0}\",{1});\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(column.Name, false), column.Index);
                    if(column.Visible == false)
                    {
                        _builder.AppendFormat("data.context.hideColumn(\"{0}\");\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(column.Name, false));
                    }
                }
            }
            _builder.Append("}\n");
            
            return _builder.ToString();
        }

        /// <summary>
        /// Produces an array literal such as [{Field:"Name",Direction:0}], where Direction is the
        /// integer value of each field's Views SortDirection; an empty expression gives "[]".
        /// </summary>
        protected static string GetSortFieldsOption(object sortExpression)
        {
            var sortField = sortExpression as SortExpression;
            var collectedValues = new List<string>();
            if (sortField.IsEmpty == false)
            {
                foreach (var item in sortField.SortFields)
                {
                    var builder = new StringBuilder();
                    builder.Append("{");
                    builder.AppendFormat("Field:\"{0}\",", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(item.Field, false));
                    builder.AppendFormat("Direction:{0}", (int)item.Direction);
                    builder.Append("}");
                    collectedValues.Add(builder.ToString());
                }
            }

            return "[" + string.Join(",", collectedValues.ToArray()) + "]";
        }

        /// <summary>
        /// Appends to the base script a call to this control's client Bridge function with
        /// "refreshDataGrid", so the grid reloads its data whenever that end-of-request script
        /// runs.
        /// </summary>
        protected override string EndRequestFunction()
        {
            return base.EndRequestFunction() + "  "
                + InstanceWidgetId + ".Bridge" + this.ClientID + "(\"refreshDataGrid\"); ";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Because of the "gridjs" key, the include is written once per page even when several
            // grids register it.
            this.Page.ClientScript.RegisterClientScriptInclude("gridjs", PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/grid.min.js");
            
        }

        /// <summary>
        /// The match ignores order: columns are paired by name, ignoring case, and only Index,
        /// Sort, SortDirection and Visible are compared. Lists [A,B] and [b,a] with the same flags
        /// are therefore equal. If a name appears twice, the first match in second is used.
        /// </summary>
        private bool CompareColumnsList(List<Column> first, List<Column> second)
        {
            if (object.ReferenceEquals(first, second)) return true;
            if (first == null || second == null) return false;
            if (first.Count != second.Count) return false;
            foreach (var col in first)
            {
                var secondCol = second.FirstOrDefault(c => c.Name.Equals(col.Name, StringComparison.OrdinalIgnoreCase));
                if (secondCol == null) return false;
                if (secondCol.Index != col.Index || secondCol.Sort != col.Sort || secondCol.SortDirection != col.SortDirection || secondCol.Visible != col.Visible)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds every column with Sort set, in list order rather than Index order, and maps the
        /// WebControls direction onto the Views direction.
        /// </summary>
        private SortExpression SortExpression()
        {
            var expression = new SortExpression();
            foreach (var sort in Columns.Where(c => c.Sort))
            {
                expression.AddSortField(sort.Name, sort.SortDirection == SortDirection.Ascending ? 
                    SelleZo.Sequence.Views.SortDirection.Ascending : SelleZo.Sequence.Views.SortDirection.Descending);
            }

            // The fallback applies only when no column sorts and a derived grid supplies a
            // DefaultSortField. For example, default "Created" with DefaultSortDirection
            // Descending gives one descending field, "Created".
            if (expression.IsEmpty && !string.IsNullOrEmpty(this.DefaultSortField))
            {
                expression.AddSortField(DefaultSortField, DefaultSortDirection == SortDirection.Ascending ? 
                    SelleZo.Sequence.Views.SortDirection.Ascending : SelleZo.Sequence.Views.SortDirection.Descending);
            }
            
            return expression;
        }
    }
}
