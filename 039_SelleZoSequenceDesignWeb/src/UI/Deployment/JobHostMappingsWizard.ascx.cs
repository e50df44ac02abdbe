/*
 * Shows a grid that maps each job in an import package to a target job host and writes the user's
 * choices back into the mappings. DataBind fetches the mappings from IDeploymentService once an
 * ImportDefinition is set and keeps them in ViewState, so they survive postbacks. The item handler
 * fills each row and preselects its current target, and Save copies the selected hosts back by row
 * order. Each target combo gets a blank first item valued Guid.Empty, which Save treats as no
 * choice.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    #region Code

    using System.Web.UI.WebControls;

    public class JobHostMappingsWizard : SequenceUserControl
    {
        private ImportDefinitions importDefinition;

        protected RadGrid gridJobMappings;
        protected ObjectDataSource dsJobHost;

        public ImportDefinitions ImportDefinition
        {
            get { return importDefinition; }
            set { importDefinition = value; }
        }

        private static readonly Guid TableDataSourceGuid = new Guid("578BFAA1-B813-4224-B8A4-473784EA514A");

        /// <summary>
        /// Held in ViewState, so it persists across postbacks until replaced; null means the
        /// mappings are not yet loaded.
        /// </summary>
        public JobHostMappingCollection DataSource
        {
            get { return (JobHostMappingCollection)ViewState["DataSource"]; }
            set { ViewState["DataSource"] = value; }
        }

        /// <summary>
        /// Returns the data set registered under TableDataSourceGuid in the workflow definition
        /// service's data manager.
        /// </summary>
        public DataSet LoadJobHosts()
        {
            IWorkflowDefinitionService definitionService = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
            return definitionService.DataManager.GetData(TableDataSourceGuid);
        }

        public override void DataBind()
        {
            // Mappings are fetched only when definitions are set and nothing is loaded yet; an
            // existing DataSource is rebound as it is.
            if (importDefinition != null && DataSource == null)
            {
                var deploymentService = GetService<IDeploymentService>();
                DataSource = deploymentService.GetJobHostMappings(importDefinition);
            }
            this.gridJobMappings.DataSource = DataSource;
            this.gridJobMappings.DataBind();
            base.DataBind();
        }

        protected void gridJobMappings_ItemDataBound(object sender, GridItemEventArgs e)
        {

            // Only data rows carry a JobHostMapping, so other item types are left alone.
            if (e.Item.ItemType == GridItemType.AlternatingItem ||
                e.Item.ItemType == GridItemType.Item)
            {
                JobHostMapping mapping = (JobHostMapping)e.Item.DataItem;
                var txtLabel = e.Item.FindControl<global::SelleZo.Sequence.Forms.Web.UI.Controls.Label>("lblJobName");
                var txtLabelSource = e.Item.FindControl<global::SelleZo.Sequence.Forms.Web.UI.Controls.Label>("lblSourceHostName");
                var cmbItems = e.Item.FindControl<RadComboBox>("cmbTargetHosts");

                txtLabel.Text = mapping.JobName;
                txtLabelSource.Text = mapping.SourceJobHostName;
                // The saved target host is selected by its text. If no item matches, the index is
                // -1 and the combo keeps its default selection.
                int index = cmbItems.FindItemIndexByText(mapping.TargetJobHostName, true);
                if (index != -1)
                {
                    cmbItems.SelectedIndex = index;
                }
            }
        }


        public void Save()
        {
            if (DataSource != null)
            {
                // Mappings and grid rows are paired by position, so row i must show mapping i. The
                // loop stops once the grid runs out of rows.
                int i = 0;
                foreach (JobHostMapping mapping in DataSource)
                {
                    var cmbItems = gridJobMappings.Items[i].FindControl<RadComboBox>("cmbTargetHosts");

                    // The blank Guid.Empty item means no choice, which leaves the mapping's
                    // existing target unchanged.
                    if (cmbItems.SelectedValue != Guid.Empty.ToString("D"))
                    {
                        mapping.TargetJobHostName = cmbItems.SelectedItem.Text;
                    }
                    i++;
                    if (i >= this.gridJobMappings.Items.Count)
                        break;
                }
            }
        }



    #endregion

        protected void cmbTargetHosts_DataBound(object sender, EventArgs e)
        {
            var comboBox = (RadComboBox)sender;
            var items = comboBox.Items;
            int index = 0;
            string text = string.Empty;
            Guid value = Guid.Empty;
            // Inserts the blank placeholder at the top after the host list is bound; its
            // Guid.Empty value is the one Save skips.
            items.Insert(index, new RadComboBoxItem(text, value.ToString("D")));
        }
    }
}
