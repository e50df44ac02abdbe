/*
 * A user control that edits a map from workflow space id to monitoring page URL, shown as rows of
 * a DataGrid. The rows live in a DataTable kept in ViewState, so they survive postbacks. Add and
 * Delete handlers call SaveData first, which copies the grid's current inputs into the table, and
 * only then change the rows. OnPreRender rebinds the grid to the updated table. Every row shows a
 * dropdown of workflow spaces taken from the workflow definition service. The MonitoringPageUrls
 * property converts between the table and a Guid-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public partial class MonitoringPagesUrl : UserControl
    {
        private const string WorkspaceIdColumn = "WorkspaceId";
        private const string PageUrlColumn = "PageUrl";

        /// <summary>
        /// The getter skips any row whose WorkspaceId does not parse as a Guid, such as a blank row
        /// just added. If two rows name the same workspace, the later row's URL wins because of the
        /// indexer assignment.
        /// </summary>
        public Dictionary<Guid, string> MonitoringPageUrls
        {
            get
            {
                var retValue = new Dictionary<Guid, string>();
                foreach (DataRow row in this.MonitoringUrlsData.Rows)
                {
                    Guid workspaceId;
                    if (GuidUtil.TryParse(row[WorkspaceIdColumn].ToString(), out workspaceId))
                    {
                        retValue[workspaceId] = row[PageUrlColumn].ToString();
                    }
                }
                return retValue;
            }
            set
            {
                // The setter clears all rows before loading. A null value therefore leaves an
                // empty table.
                this.MonitoringUrlsData.Rows.Clear();
                var urls = value;
                if (urls != null)
                {
                    foreach (var urlPair in urls)
                    {
                        var dr = this.MonitoringUrlsData.NewRow();
                        dr[WorkspaceIdColumn] = urlPair.Key;
                        dr[PageUrlColumn] = urlPair.Value;
                        this.MonitoringUrlsData.Rows.Add(dr);
                    }
                }
            }
        }

        /// <summary>
        /// This getter is the only access path to the table, so the table is created lazily on
        /// first use.
        /// </summary>
        private DataTable MonitoringUrlsData
        {
            get
            {
                this.EnsureMonitoringUrlsData();
                return this.ViewState["MonitoringUrlsData"] as DataTable;
            }
        }

        private void EnsureMonitoringUrlsData()
        {
            // The WorkspaceId column is typed Guid. The PageUrl column uses DataColumn's default
            // type.
            if (this.ViewState["MonitoringUrlsData"] == null)
            {
                var data = new DataTable();
                data.Columns.Add(new DataColumn(MonitoringPagesUrl.WorkspaceIdColumn, typeof(Guid)));
                data.Columns.Add(new DataColumn(MonitoringPagesUrl.PageUrlColumn));
                this.ViewState["MonitoringUrlsData"] = data;
            }
        }

        /// <summary>
        /// Header, footer and pager items are skipped. Only data rows have the dropdown and text
        /// box to fill.
        /// </summary>
        protected void OnMonitoringUrlsItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            var item = e.Item;
            if ((item.ItemType == ListItemType.Item)
                || (item.ItemType == ListItemType.EditItem)
                || (item.ItemType == ListItemType.AlternatingItem))
            {
                var data = item.DataItem as DataRowView;
                var workspaceList = item.FindControl("workspaceDropDownList") as DropDownList;
                var pageUrl = item.FindControl("pageUrlTextBox") as TextBox;
                // Column index 2 is treated as the delete button column, so its caption is
                // localized here on every bound row.
                var deleteButtonColumn = monitoringUrlsDataGrid.Columns[2] as System.Web.UI.WebControls.ButtonColumn;
                workspaceList.DataSource = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces;
                workspaceList.DataTextField = "Name";
                workspaceList.DataValueField = "Id";
                workspaceList.DataBind();
                // The workspace list is bound before SelectedValue is set, so the stored id can be
                // matched against the loaded items.
                workspaceList.SelectedValue = data[MonitoringPagesUrl.WorkspaceIdColumn].ToString();
                pageUrl.Text = data[MonitoringPagesUrl.PageUrlColumn].ToString();
                deleteButtonColumn.Text = RsManager.GetString("Delete");
            }
        }

        protected void OnAddButtonClick(Object sender, EventArgs e)
        {
            // Current edits are saved before the blank row is added. Otherwise the OnPreRender
            // rebind would overwrite what the user typed.
            this.SaveData();
            this.MonitoringUrlsData.Rows.Add(this.MonitoringUrlsData.NewRow());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.monitoringUrlsDataGrid.Columns[0].HeaderText = RsManager.GetString("WorkflowSpace");
            this.monitoringUrlsDataGrid.Columns[1].HeaderText = RsManager.GetString(MonitoringPagesUrl.PageUrlColumn);
            this.addButton.Text = RsManager.GetString("AddNewRow");
            // Binding happens in PreRender so that it comes after any Add or Delete handler has
            // changed the table during this postback.
            this.monitoringUrlsDataGrid.DataSource = this.MonitoringUrlsData;
            this.monitoringUrlsDataGrid.DataBind();
        }

        protected void OnMonitoringUrlsItemCommand(Object source, DataGridCommandEventArgs e)
        {
            // Edits are saved before the row is removed. SaveData matches grid items to table rows
            // by DataSetIndex, and that only lines up while the row count is unchanged.
            this.SaveData();

            var commandName = (e.CommandSource as LinkButton).CommandName;
            if (commandName == "Delete")
            {
                this.MonitoringUrlsData.Rows.RemoveAt(e.Item.DataSetIndex);
            }
        }

        /// <summary>
        /// Copies each grid item's URL text and selected workspace value into the table row that
        /// has the same DataSetIndex. Callers must run this before adding or removing rows.
        /// </summary>
        public void SaveData()
        {
            foreach (DataGridItem i in this.monitoringUrlsDataGrid.Items)
            {
                var workspaceList = i.FindControl("workspaceDropDownList") as DropDownList;
                var pageUrl = i.FindControl("pageUrlTextBox") as TextBox;
                this.MonitoringUrlsData.Rows[i.DataSetIndex][MonitoringPagesUrl.PageUrlColumn] = pageUrl.Text;
                this.MonitoringUrlsData.Rows[i.DataSetIndex][MonitoringPagesUrl.WorkspaceIdColumn] = workspaceList.SelectedValue;
            }
        }
    }
}
