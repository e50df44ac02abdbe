/*
 * Creates a new activity of the type named in the query string, adds it to the page's workflow
 * through an edit context, and sends the browser to the activity wizard for it. The activity is
 * built first, then added to the root workflow and submitted inside one edit context. Any failure
 * during that step is shown on the page and stops the redirect.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    using System;

    using SelleZo.Rad.Web.UI;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility.Web;

    using SelleZo.Sequence.Design.Security.AccessControl;
    using SelleZo.Sequence.Security.AccessControl;

    public class NewActivity : WorkflowPage
    {
        public const string TypeIdKey = "typeId";

        /// <summary>
        /// The page declares both the View and Edit design-time actions as its permission actions.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[] { WorkflowDesignTimeAuthorizedActions.View, WorkflowDesignTimeAuthorizedActions.Edit };
            }
        }

        /// <summary>
        /// Reads the "typeId" query value as a Guid; a missing, empty or unparsable value yields
        /// Guid.Empty instead of throwing.
        /// </summary>
        protected Guid TypeId
        {
            get
            {
                Guid typeId = Guid.Empty;
                string typeIdText = Request.QueryString[NewActivity.TypeIdKey];

                if (!string.IsNullOrEmpty(typeIdText))
                {
                    try
                    {
                        typeId = new Guid(typeIdText);
                    }
                    catch
                    {
                    }
                }

                return typeId;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var factory = Host.GetService<IWorkflowDesignService>().Factory;
            // Created outside the try block, so an exception from the factory is not caught by the
            // handler below.
            Activity activity = factory.CreateActivity(this.TypeId);

            try
            {
                using (WorkflowEditContext context = Host.RequestEditContext())
                {
                    var workflow = (Workflow)context.RootWorkflowElement;
                    workflow.Activities.Add(activity);

                    context.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
                return;
            }

            // Runs only after a successful submit, and sits outside the try so the redirect is not
            // routed into the error handler; the wizard gets the workflow id, the new activity id
            // and isNew=1.
            Response.Redirect(string.Format(
                "ActivityWizard.aspx?workflowId={0}&activityId={1}&isNew=1", base.Workflow.Id, activity.Id));
        }
    }
}
