/*
 * Edits a dashboard's list of visuals: a grid lists Dashboard.Visuals, and the selected row is
 * shown in a nested visual editor form. Grid commands and a VisualsEditor helper add and delete
 * visuals. Before each rebind, forcedSelectedVisualId records which row to select again, and the
 * grid's pre-render applies it. Until Initialized is set at the first PreRenderComplete, the first
 * row is selected and shown instead. SaveTo writes the edited list into a target dashboard.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rad.Web.UI;
    using Sequence.Design.Web.UI;
    using Sequence.Web.Security;
    using WebControls = System.Web.UI.WebControls;

    public class VisualsEditorForm : DashboardFeatureEditorFormBase, IVisualsEditorForm
    {
        VisualsEditor editor;

        protected RadGrid VisualsGrid;

        protected VisualEditorForm VisualEditorForm;

        /// <summary>
        /// Null when no row is selected; otherwise the row's data key, cast to Guid.
        /// </summary>
        Guid? SelectedVisualId
        {
            get
            {
                if (VisualsGrid.SelectedValue != null)
                    return (Guid)VisualsGrid.SelectedValue;

                return null;
            }
        }

        /// <summary>
        /// Visual id to select after rebind
        /// </summary>
        Guid? forcedSelectedVisualId = null;

        /// <summary>
        /// Clears the target's visuals, then adds the working Dashboard's visuals in the same
        /// order.
        /// </summary>
        public override void SaveTo(Dashboard component)
        {
            component.Visuals.Clear();

            foreach (var visual in Dashboard.Visuals)
                component.Visuals.Add(visual);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The helper is created on every load and is given this form, which implements
            // IVisualsEditorForm.
            editor = new VisualsEditor(this);

            VisualEditorForm.VisualNameChanged += OnVisualEditorFormVisualNameChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The handler is attached only until initialization completes, so Initialized turns
            // true after the first full pre-render.
            if (!Initialized)
                Page.PreRenderComplete += OnPagePreRenderComplete;

            System.Web.UI.ScriptManager.RegisterStartupScript(VisualsGrid, VisualsGrid.GetType(), "adjustVisualsGrid",
                string.Format("AdjustToBodyHeight('#{0}');", VisualsGrid.ClientID), true);
        }

        protected void OnVisualsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            VisualsGrid.DataSource = Dashboard.Visuals;
        }

        protected void OnAddNewVisualLinkButtonClick(object sender, EventArgs e)
        {
            // Raises the link's command on its grid item, so the add goes through the item-command
            // handler; the rebind afterwards applies the forced selection.
            WebControls.LinkButton link = (WebControls.LinkButton)sender;
            ((GridItem)link.NamingContainer).FireCommandEvent(link.CommandName, null);
            // update selected after rebind
            VisualsGrid.Rebind();

            // A single row after the add means the grid was empty, so the new visual's id is the
            // forced one, and that visual is shown.
            if (VisualsGrid.MasterTableView.Items.Count == 1)
                // if single visual exist then select it to display
                VisualEditorForm.SetVisual(Dashboard.Visuals.SingleOrDefault(v => v.Id == forcedSelectedVisualId));
        }

        protected void OnVisualsGridSelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes null to the editor form when no row is selected.
            VisualEditorForm.SetVisual(Dashboard.Visuals.SingleOrDefault(v => v.Id == SelectedVisualId));
        }

        protected void OnVisualsGridPreRender(object sender, EventArgs e)
        {
            // After initialization, the forced id is selected again; on the first render, the
            // first row is selected.
            bool hasItems = VisualsGrid.MasterTableView.Items.Count > 0;

            if (Initialized)
            {
                if (hasItems && forcedSelectedVisualId.HasValue)
                    // select forced
                    VisualsGrid.MasterTableView.FindItemByKeyValue("Id", forcedSelectedVisualId).Selected = true;
            }
            else if (hasItems)
                // select first if any
                VisualsGrid.MasterTableView.Items[0].Selected = true;
        }

        protected void OnVisualsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;

            if (item != null)
            {
                Guid visualId = (Guid)item.GetDataKeyValue("Id");
                // The current selection is passed along with the id being deleted.
                editor.DeleteVisual(visualId, SelectedVisualId);
            }
        }

        protected void OnVisualsGridDataBound(object sender, EventArgs e)
        {
            // Only on the first render does the editor form get a clone of the first row's visual,
            // not the list instance.
            if (!Initialized && VisualsGrid.MasterTableView.Items.Count > 0)
            {
                Guid firstVisualId = (Guid)VisualsGrid.MasterTableView.Items[0].GetDataKeyValue("Id");

                VisualEditorForm.SetVisual((Visual)Dashboard.Visuals.Single(f => f.Id == firstVisualId).Clone());
            }
        }

        protected void OnVisualsGridItemCommand(object sender, GridCommandEventArgs e)
        {
            // Every command that rebinds the grid first remembers the user's selection, so it
            // survives the rebind.
            if (e.CommandName == "Update" || e.CommandName == "Edit" || e.CommandName == "Delete" ||
                e.CommandName == "AddNewChartVisual" || e.CommandName == "AddNewTabularVisual" ||
                e.CommandName == "AddNewGaugeVisual")
            {
                // select user selection before rebind
                forcedSelectedVisualId = SelectedVisualId;
            }
            if (e.CommandName == "AddNewChartVisual" || e.CommandName == "AddNewTabularVisual" ||
                e.CommandName == "AddNewGaugeVisual")
            {
                // focus added visual
                bool hasItems = VisualsGrid.MasterTableView.Items.Count > 0;
                Guid visualId = editor.AddVisual(e.CommandName);
                // If the grid was empty, the new visual becomes the forced selection. For example,
                // AddNewGaugeVisual on an empty grid forces the new id; otherwise the earlier
                // selection stays.
                if (!hasItems)  // select when first item added
                    forcedSelectedVisualId = visualId;
            }
        }

        protected void OnVisualsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;
            if (item == null)
                return;

            Visual visual = item.DataItem as Visual;
            if (visual == null)
                return;

            WebControls.Literal viewTypeLiteral = item.FindControl<WebControls.Literal>("TypeLiteral");
            // ChartVisual is labelled Chart, GaugeVisual Gauge, and any other visual List.
            if (visual is ChartVisual)
                viewTypeLiteral.Text = "Chart";
            else if (visual is GaugeVisual)
                viewTypeLiteral.Text = "Gauge";
            else
            {
                viewTypeLiteral.Text = "List";
            }

            // The name is JavaScript-encoded before it goes into confirm; if the user cancels,
            // onclick returns false and the delete postback does not happen.
            string confirmText = string.Format("Are you sure you want to delete visual '{0}'", visual.Name);
            ((WebControls.ImageButton)item["DeleteColumn"].Controls[0]).Attributes["onclick"]
                 = string.Format("return confirm({0});", AntiXss.JavaScriptEncode(confirmText, true));
        }

        void SelectVisual(Guid visualId)
        {
            // Guid.Empty clears the forced selection and skips the row lookup; the editor form
            // then gets the visual with that id, or null.
            if (visualId != Guid.Empty)
            {
                GridDataItem newItem = VisualsGrid.MasterTableView.FindItemByKeyValue("Id", visualId);

                forcedSelectedVisualId = visualId;
                newItem.Selected = true;
            }
            else
                forcedSelectedVisualId = null;

            VisualEditorForm.SetVisual(Dashboard.Visuals.SingleOrDefault(v => v.Id == visualId));
        }

        void OnPagePreRenderComplete(object sender, EventArgs e)
        {
            Initialized = true;
        }

        void OnVisualEditorFormVisualNameChanged(object sender, EventArgs e)
        {
            // After a rename, the grid is rebound so the new name shows, and the current row stays
            // selected through the forced id.
            forcedSelectedVisualId = SelectedVisualId;

            VisualsGrid.Rebind();
        }

        #region IVisualsEditorForm
        IList<Guid> IVisualsEditorForm.VisualIds
        {
            get
            {
                // Data keys of the rendered rows, in grid order.
                return VisualsGrid.MasterTableView.Items.OfType<GridDataItem>().Select(i => i.GetDataKeyValue("Id")).Cast<Guid>().ToList();
            }
        }

        void IVisualsEditorForm.SelectVisual(Guid visualId)
        {
            SelectVisual(visualId);
        }

        void IVisualsEditorForm.Rebind()
        {
            VisualsGrid.Rebind();
        }
        #endregion
    }
}
