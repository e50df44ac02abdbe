/*
 * Designer view that shows the designer's component in a PropertyGrid and edits it through an edit
 * context. The grid pulls its object through RetrieveSelectedObject; the first
 * PropertyValueChanging opens an edit context from the host and points the grid at the target the
 * host returns. Each PropertyValueChanged submits through that context, and Dispose releases it.
 * After page load the control subscribes to the ScriptManager's async postback errors, reports
 * their message and refreshes the grid.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Non-generic form that takes the component as a plain object.
    /// </summary>
    public class ComponentPropertyGrid : ComponentPropertyGrid<object>
    {
    }

    public abstract class ComponentPropertyGrid<T> : ComponentDesignerView<T>, INamingContainer
    {
        protected ComponentPropertyGrid()
        {
        }

        /// <summary>
        /// Opened on the first property change and kept until Dispose; null means no edit has
        /// started yet.
        /// </summary>
        private IComponentEditContext ctx;
        private PropertyGrid propertyGrid;

        public PropertyGridSort PropertySort
        {
            get
            {
                // EnsureChildControls creates the grid on demand, so these settings work at any
                // page stage.
                this.EnsureChildControls();
                return propertyGrid.PropertySort;
            }
            set
            {
                this.EnsureChildControls();
                propertyGrid.PropertySort = value;
            }
        }

        protected PropertyGrid Grid
        {
            get
            {
                this.EnsureChildControls();
                return propertyGrid;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.Grid.IsReadOnly;
            }
            set
            {
                this.Grid.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Sealed and empty: edits are committed by OnPropertyValueChanged as they happen, not when
        /// the host saves the view.
        /// </summary>
        public sealed override void SaveTo(T component)
        {
        }

        public override void Dispose()
        {
            if (ctx != null)
            {
                ctx.Dispose();
            }

            base.Dispose();
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated child-control creation from adding a second grid.
            this.Controls.Clear();

            propertyGrid = CreatePropertyGrid();
            this.Controls.Add(propertyGrid);

            propertyGrid.RetrieveSelectedObject += new EventHandler(OnRetrieveSelectedObject);
            propertyGrid.RefreshView += new EventHandler(OnRefreshView);
            propertyGrid.PropertyValueChanging += new EventHandler<PropertyValueChangingEventArgs>(OnPropertyValueChanging);
            propertyGrid.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(OnPropertyValueChanged);
            propertyGrid.FilterProperties += new EventHandler<PropertyGridFilterEventArgs>(OnFilterProperties);
            propertyGrid.PropertySortChanged += new EventHandler(OnPropertySortChanged);

            // The ScriptManager lookup waits until LoadComplete; the handler removes itself after
            // running.
            this.Page.LoadComplete += new EventHandler(OnPageLoadComplete);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registered under a fixed key and typeof(Page), so several grids on one page emit the
            // style block only once.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "PropertyGridStyleFix",
            @"

<style type=""text/css"">

/*.pgContainer
{
    margin: 4px;
}

.pgGroup
{
    table-layout: fixed;    
}

.pgPropName
{
    width: 50%;
    overflow: hidden;    
}

.pgPropValue input, .pgPropValue textarea, .pgPropValue select
{
    width: 100%;
    resize: none;
}

.pgPropValue .openWindowButton input
{
    font-size: 8px; 
    width: 18px;
    height: 18px;
    text-align: center;
    padding: 0px;
    border-style: outset;
}*/

</style>


", false);
        }

        protected virtual PropertyGrid CreatePropertyGrid()
        {
            // The CssClass matches the pgContainer selector named in the style block.
            return new PropertyGrid { ID = "PropertyGridControl", PropertySort = PropertyGridSort.AlphabeticalCategorizedAlphabetical, CssClass = "pgContainer" };
        }

        #region Event handlers

        protected virtual void OnRetrieveSelectedObject(object sender, EventArgs e)
        {
            // Supplies the designer's component whenever the grid asks for the object it shows.
            propertyGrid.SelectedObject = this.Host.Designer.Component;
        }

        protected virtual void OnAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            // A ValidationException is cleared from the request, so it reaches the user only as
            // the async postback error message.
            if (e.Exception is ValidationException)
            {
                HttpContext.Current.ClearError();
            }

            // Any other exception type is reported the same way, with only its top-level message.
            ScriptManager.GetCurrent(this.Page).AsyncPostBackErrorMessage = e.Exception.Message;

            propertyGrid.OnRefreshGrid();
        }

        protected virtual void OnRefreshView(object sender, EventArgs e)
        {
        }

        protected virtual void OnPropertyValueChanging(object sender, PropertyValueChangingEventArgs e)
        {
            // Only the first change opens a context; the grid is then pointed at the target object
            // the host returns, so edits apply to that object.
            if (ctx == null)
            {
                object target;
                ctx = this.Host.RequestEditContext(out target);
                propertyGrid.SetSelectedObject(target, false);
            }
        }

        protected virtual void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (ctx != null)
            {
                // Each change is submitted at once through the context opened by the first change;
                // with no context nothing is submitted.
                ctx.SubmitChanges();
            }
        }

        protected virtual void OnFilterProperties(object sender, PropertyGridFilterEventArgs e)
        {
        }

        protected virtual void OnPropertySortChanged(object sender, EventArgs e)
        {
        }

        void OnPageLoadComplete(object sender, EventArgs e)
        {
            // Removing the handler keeps it from running, and subscribing to AsyncPostBackError,
            // more than once.
            this.Page.LoadComplete -= new EventHandler(OnPageLoadComplete);

            ScriptManager sm = ScriptManager.GetCurrent(this.Page);

            if (sm == null)
            {
                // Async errors are routed through the ScriptManager, so a page without one cannot
                // host this control.
                throw new InvalidOperationException("ScriptManager is required.");
            }

            sm.AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(OnAsyncPostBackError);
        }
        #endregion
    }
}
