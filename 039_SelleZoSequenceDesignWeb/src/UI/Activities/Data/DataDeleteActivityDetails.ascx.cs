/*
 * Detail page for a delete activity, where the user enters the target query as an expression
 * string. OnPreRender fills the text box from the activity once and wires the expression button to
 * open a modal expression wizard that feeds that box. A server-side custom validator parses the
 * text in the activity's scope. It rejects the text unless its type is IDataRow or an enumerable
 * of IDataRow, it belongs to an entity-bound activity, and it resolves to an EntityQuery with key
 * members. SaveTo stores the text as an SqExpression only when the page is valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Design.Web.UI.Activities.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

   namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataDeleteActivityDetails : SelleZo.Sequence.Design.Web.UI.ActivityDesignerView
    {
        private DataDeleteActivity Activity
        {
            get { return (DataDeleteActivity)Host.WorkflowElement; }
        }


        protected override void OnPreRender(EventArgs e)
        {
            DataDeleteActivity activity = this.Activity;

            if (this.Initialized == false)
            {
                // A null TargetQuery shows as an empty box; this runs only on the first render, so
                // later renders keep the user's text.
                TargetQueryTextBox.Text = activity.TargetQuery == null ? string.Empty : activity.TargetQuery.ToString();
                this.Initialized = true;
            }

            // Rebuilt on every render; the cast assumes the activity's parent is a Workflow and
            // throws InvalidCastException otherwise.
            WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(
                this,
                (Workflow)activity.Parent,
                activity);

            options.PageTitle = "Select Query";
            options.WizardTitle = "Query";
            // Ties the dialog's result to this text box by its client ID, and the expression is
            // exchanged in string form.
            options.ClientValueControl = TargetQueryTextBox.ClientID;
            options.ExpressionFormat = SqExpressionFormat.String;
            options.CancelPostBack = false;
            options.AllowComplexTypeSelection = true;

            this.TargetQueryExpressionButton.OnClientClick =
                Page.ClientScript.GetShowModalDialogReference(options);
        }


        public override void SaveTo(Activity workflowElement)
        {
            // An invalid page leaves the activity untouched, so text rejected by the custom
            // validator is never stored.
            if (Page.IsValid == false)
                return;

            DataDeleteActivity activity = (DataDeleteActivity)workflowElement;
            ExpressionParseContext.Create(activity);

            // The string becomes an SqExpression by conversion alone; the parse already happened
            // in the validator for this request.
            SqExpression expression = (SqExpression)TargetQueryTextBox.Text;
            activity.TargetQuery = expression;
        }


        protected void OnTargetQueryCustomValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // Starts out valid. Each failed check below clears the flag and overwrites
            // ErrorMessage, so when several checks fail, the last one's message is shown.
            args.IsValid = true;

            try
            {
                SqExpression targetExpression = (SqExpression)args.Value;

                ExpressionParseContext context = ExpressionParseContext.Create(this.Activity);
                Expression expression = targetExpression.Parse(context).Body;

                // Verify that the expression is enumerable of IDataRow
                if (typeof(IEnumerable).IsAssignableFrom(expression.Type))
                {
                    // Enumerable results are judged by element type: an IEnumerable of a type
                    // implementing IDataRow passes, while IEnumerable<string> fails.
                    if (typeof(IDataRow).IsAssignableFrom(expression.Type.GetEnumerableElementType()) == false)
                    {
                        TargetQueryCustomValidator.ErrorMessage = "The Target Query enumerable type is not of IDataRow";
                        args.IsValid = false;
                    }
                }
                // Verify that the expression is IDataRow
                else if (typeof(IDataRow).IsAssignableFrom(expression.Type) == false)
                {
                    TargetQueryCustomValidator.ErrorMessage = "The Target Query does not return a valid IDataRow type";
                    args.IsValid = false;
                }

                // Verify that the activity is IEntityBoundActivity
                if (context.Scope.Find(expression, typeof(Activity)) is IEntityBoundActivity == false)
                {
                    TargetQueryCustomValidator.ErrorMessage = "The Target Query does not belong to the provided activity";
                    args.IsValid = false;
                }

                // Verify that the expression is EntityQuery
                EntityQuery entityQuery = context.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
                if (entityQuery == null)
                {
                    TargetQueryCustomValidator.ErrorMessage = "Target Query not found";
                    args.IsValid = false;
                }

                // Verify that the Entity query type has key members
                if (entityQuery.ElementType.KeyMembers.Count == 0)  
                {  
                    TargetQueryCustomValidator.ErrorMessage = "The Target Query has no primary key defined"; 
                    args.IsValid = false;
                }
            }
            catch
            {
                // Any exception from the cast, the parse or the scope lookups marks the value
                // invalid without touching ErrorMessage, which then shows the previous message or
                // one set by an earlier check.
                args.IsValid = false;
            }
        }
    }
}
