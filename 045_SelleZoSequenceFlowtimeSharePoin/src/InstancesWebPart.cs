/*
 * Serves as the filterable grid base for workflow-instance grids. It adds a per-user instance
 * status that is copied onto the InstancesGridControl at pre-render, and it backs DisplayVariables
 * with its own shared field.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public abstract class InstancesWebPart<T> : FilterableGridWebPart<T> where T :InstancesGridControl
    {
        /// <summary>
        /// Defaults to true here. GridWebPart forwards it only when both the part and the control
        /// implement IVariablesSupportedGrid.
        /// </summary>
        private bool displayVariables = true;
        [Obsolete]
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public override bool DisplayVariables
        {
            get { return this.displayVariables; }
            set { this.displayVariables = value; }
        }
        
        /// <summary>
        /// Holds the enum's default value until set, and each user keeps their own.
        /// </summary>
        private WorkflowInstanceViewStatus workflowViewStatus;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public WorkflowInstanceViewStatus WorkflowViewStatus
        {
            get { return this.workflowViewStatus; }
            set { this.workflowViewStatus = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.WorkflowViewStatus = this.WorkflowViewStatus;
            }
        }
    }
}
