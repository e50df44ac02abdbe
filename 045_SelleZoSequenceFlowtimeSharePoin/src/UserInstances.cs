/*
 * A web part that shows the current user's instances in a UserInstancesGridControl. The view type
 * normally comes from personalization, edited through UserInstancesEditor. A viewType query-string
 * value takes precedence over it on that request.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class UserInstances : InstancesWebPart<UserInstancesGridControl>, IVariablesSupportedGrid
    {
        /// <summary>
        /// The default view shows all instances until a user chooses another.
        /// </summary>
        private WorkflowInstancesViewType viewType = WorkflowInstancesViewType.All;

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public WorkflowInstancesViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        public override UserInstancesGridControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "UserInstancesGridControl.ascx") as UserInstancesGridControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>() { new UserInstancesEditor() };
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                // If the request has no viewType value, or the value is empty, the personalized
                // setting is used.
                if (String.IsNullOrEmpty(Page.Request["viewType"]))
                {
                    Control.ViewType = ViewType;
                }
                else
                {
                    try
                    {
                        // Parsing ignores case, so "all" in the query string resolves to
                        // WorkflowInstancesViewType.All.
                        Control.ViewType = (WorkflowInstancesViewType)Enum.Parse(typeof(WorkflowInstancesViewType), Page.Request["viewType"], true);
                    }
                    catch
                    {
                        // An unparseable value falls back to the personalized view instead of
                        // failing the page.
                        Control.ViewType = ViewType;
                    }
                }
            }
        }
    }
}
