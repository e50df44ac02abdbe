/*
 * Builds the popup window settings that open the form table editor for a form activity. The
 * constructor first checks that the activity is an IFormActivity. It then puts the workflow,
 * activity and form ids into the editor URL and fixes a centered, resizable 620 by 540 pixel
 * window with its browser bars hidden.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Data
{
    public class FormActivityDataSourceOpenWindowOptions : OpenWindowOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormActivityDataSourceOpenWindowOptions"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="owner">The owner.</param>
        public FormActivityDataSourceOpenWindowOptions(Activity activity, Control owner)
            : this(activity, owner, String.Empty)
        { }

        internal FormActivityDataSourceOpenWindowOptions(Activity activity, Control owner, string query)
            : base(owner, query)
        {
            Guard.ArgumentIsOfType("activity", typeof(IFormActivity), activity);

            var formActivity = (IFormActivity)activity;

            // An activity with no form still yields a URL, with formId set to Guid.Empty.
            Guid formId = Guid.Empty;

            if (formActivity.Form != null)
                formId = formActivity.Form.Id;

            // LinkedActivity is always sent as 0.
            this.Url = String.Format("~/Modules/Workflow/Wizard/FormEditor/FormTable.aspx?workflowId={0}&activityId={1}&formId={2}&LinkedActivity=0",
                activity.Workflow.Id, activity.Id, formId);
            this.Width = Unit.Pixel(620);
            this.Height = Unit.Pixel(540);
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;
        }
    }
}
