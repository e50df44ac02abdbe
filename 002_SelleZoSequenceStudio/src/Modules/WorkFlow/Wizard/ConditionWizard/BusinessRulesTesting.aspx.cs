/*
 * Shows a read-only preview grid for the current activity: a stored procedure's parameters, or the
 * business rules of an if/else condition. OnPreRender chooses the source from the activity's type
 * and stores it in the dataSource field. It then sets the page title and list label, and binds the
 * grid only on the first request. Binding raises gridConditionList_RowDataBound, which reads the
 * same field to fill the header and row cells. RegisterJSVariables then writes the activity and
 * workflow ids and an isSP flag as client script variables.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web.Security;
using GridView = SelleZo.Sequence.Design.Web.UI.WebControls.GridView;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    public partial class BusinessRulesTesting : ActivityInstancePreviewBasePage
    {

        /// <summary>
        /// Holds the grid's source for the current request only, as a DbDataSourceDefinition or a
        /// BusinessRuleExpression. OnPreRender sets it again on every request, before the row
        /// handler and RegisterJSVariables read it.
        /// </summary>
        private object dataSource;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Label lb = BusinessRulesTestingPage.FindControl<Label>("lblListTitle");
            string acTitle = string.Empty;

            GridView gv = BusinessRulesTestingPage.FindControl<GridView>("gridConditionList");
            // Registers the grid for client-side use on every request, including postbacks.
            this.RegisterControlOnClient(gv);

            //Stored Procedure
            StoredProcedureActivity storedProcedureAct = this.Activity as StoredProcedureActivity;
            // If the activity is neither type, dataSource stays null, nothing is bound and isSP is
            // written as false.
            IfElseActivity ifElseAct = this.Activity as IfElseActivity;

            if (storedProcedureAct != null)
            {
                acTitle = AntiXss.HtmlEncode(storedProcedureAct.DataSource.CommandText);
                lb.Text = "Parameters List";

                dataSource = storedProcedureAct.DataSource;

                BusinessRulesTestingPage.Title = "Stored Procedure Preview";
            }

            if (ifElseAct != null)
            {
                lb.Text = "Rules List";
                acTitle = AntiXss.HtmlEncode(ifElseAct.Name);
                dataSource = ifElseAct.Condition;

                // The title uses the HTML-encoded activity name, so a name such as "A<B" is shown
                // as text.
                BusinessRulesTestingPage.Title = string.Format("Condition preview - {0}", acTitle);
            }

            // The grid is bound only on the first request; it is not rebound here on postbacks.
            if (!Page.IsPostBack)
            {
                // DataBind raises the RowDataBound handler for each row, and that handler reads
                // dataSource, so the field must already be set above.
                if (dataSource is DbDataSourceDefinition)
                {
                    DbDataSourceDefinition data = (dataSource as DbDataSourceDefinition);

                    gv.DataSource = data.Parameters;
                    gv.DataBind();
                }
                else if (dataSource is BusinessRuleExpression)
                {
                    BusinessRuleExpression data = (dataSource as BusinessRuleExpression);
                    gv.DataSource = data.BusinessRules;
                    gv.DataBind();
                }
            }

            // Runs on every request, after dataSource has been chosen, so isSP matches the
            // activity type.
            RegisterJSVariables();
        }

        /// <summary>
        /// Writes the script with Response.Write during PreRender, before the page renders its own
        /// markup.
        /// </summary>
        private void RegisterJSVariables()
        {
            DbDataSourceDefinition data = (dataSource as DbDataSourceDefinition);

            StringBuilder script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");
            script.AppendFormat("var activityId = \"{0}\";\n\t", ActivityId);
            // When ActivityInstance is null, the ?. operator gives null and the formatted value
            // becomes an empty string.
            script.AppendFormat("var activityInstanceId = \"{0}\";\n\t", ActivityInstance?.Id);
            script.AppendFormat("var workflowInstanceId = \"{0}\";\n\t", WorkflowInstanceId.ToString());
            script.AppendFormat("var workflowId = \"{0}\";\n\t", WorkflowId.ToString());

            // isSP is true only when the source is a stored procedure's DbDataSourceDefinition.
            if (data != null)
            {
                script.Append("var isSP = true;\n\t");
            }
            else
            {
                script.Append("var isSP = false;\n\t");
            }

            script.AppendFormat("var workflowId = \"{0}\";\n", WorkflowId);
            script.Append("//-->\n</script>\n");

            Response.Write(script.ToString());
        }

        /// <summary>
        /// Uses e.Row.RowIndex as the index into Parameters or BusinessRules, so it relies on each
        /// row's position matching its place in the bound collection.
        /// </summary>
        protected void gridConditionList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            DbDataSourceDefinition data = (dataSource as DbDataSourceDefinition);
            BusinessRuleExpression rule = (dataSource as BusinessRuleExpression);

            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    {
                        if (data != null) { e.Row.Cells[0].Text = "Parameter"; }
                        else if (rule != null) { e.Row.Cells[0].Text = "Rule"; }

                        break;
                    }
                case DataControlRowType.DataRow:
                    {
                        if (data != null)
                        {
                            e.Row.Cells[0].Text = AntiXss.HtmlEncode(data.Parameters[e.Row.RowIndex].ParameterName);
                            // The second cell gets an ID built from the attribute-encoded
                            // parameter name.
                            e.Row.Cells[1].ID = AntiXss.HtmlAttributeEncode(data.Parameters[e.Row.RowIndex].ParameterName);
                        }
                        else if (rule != null)
                        {
                            // If a rule's Expression prints as "Age > 18" and its OperatorType is
                            // And, the cell shows "Age > 18 And". With None, only the expression
                            // is shown.
                            if (rule.BusinessRules[e.Row.RowIndex].OperatorType != BusinessRuleOperatorType.None)
                            {
                                e.Row.Cells[0].Text = AntiXss.HtmlEncode(string.Format("{0} {1}", rule.BusinessRules[e.Row.RowIndex].Expression, rule.BusinessRules[e.Row.RowIndex].OperatorType));
                            }
                            else
                            {
                                e.Row.Cells[0].Text = AntiXss.HtmlEncode(rule.BusinessRules[e.Row.RowIndex].Expression.ToString());
                            }

                            // As with parameters, the second cell's ID comes from the rule's Name.
                            e.Row.Cells[1].ID = AntiXss.HtmlAttributeEncode(rule.BusinessRules[e.Row.RowIndex].Name);
                        }

                        break;
                    }
            }
        }
    }
}
