/*
 * Edits the expression of one workflow statistic inside the statistics wizard, using an expression
 * builder whose tree is limited to what statistics may use. The hosting page sets Statistic and
 * calls DataBind, which loads the expression and records the statistic id in view state for later
 * postbacks. The populating handler decides which tree nodes are offered, the runtime handler
 * hands the builder the workflow, and ValidateStatistic checks the current text with the
 * statistics service.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design.Web.UI.Expressions;
using System.Web.Security;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Exceptions;
using System.ComponentModel;
using System.Web;
using SelleZo.Sequence.Activities;

using System.Security.Principal;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.Constants;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams.Descriptor;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web.UI.Statistics;


namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class EditStatisticExpression : WorkflowElementDesignerView<Workflow>
	{
		private WorkflowStatisticItem statisticItem;

		[Browsable(false)]
		protected Workflow Workflow
		{
			get { return Host.WorkflowElement; }
		}

		[Browsable(false)]
		public WorkflowStatisticItem Statistic
		{
			get { return statisticItem; }
			set { statisticItem = value; }
		}

		/// <summary>
		/// The id of the statistic last bound, kept across postbacks (the statistic itself is not);
		/// Guid.Empty when none was bound.
		/// </summary>
		[Browsable(false)]
		internal Guid StatisticId
		{
			get { return ViewState.Get<Guid>("statisticId"); }
			private set { ViewState.Set<Guid>("statisticId", value); }
		}

		[Browsable(false)]
		public string Expression
		{
			get { return workflowExpressionBuilder.Expression; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Child controls must exist before workflowExpressionBuilder is used below and before
			// its text box is registered on the client.
			EnsureChildControls(); 
			RegisterJSVariables();

			// The functions tree object type is set only on the first request.
			if (!IsPostBack)
			{
				workflowExpressionBuilder.FunctionsTreeObjectType = typeof(StatisticsTree);
			}

			this.RegisterControlOnClient("txtExpression", workflowExpressionBuilder.GetExpressionTextBox());
            this.RegisterControlOnClient(ExprErr);
		}

		public override void DataBind()
		{
			base.DataBind();

			// With no statistic set, the builder keeps its current text and StatisticId is left
			// unchanged.
			if (Statistic != null)
			{
				workflowExpressionBuilder.Expression = Statistic.Expression;
				// The loaded expression is also kept in a hidden field, so the page holds the text
				// as it was before editing.
				hdOldExpression.Value = workflowExpressionBuilder.Expression;
				StatisticId = Statistic.Id;
			}

			RegisterJSVariables();
		}

		protected void workflowExpressionBuilder_RetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			// The workflow is the only runtime argument the builder receives.
			e.RuntimeArguments = new object[] { Workflow };
		}

		protected void workflowExpressionBuilder_ExpressionTreePopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
		{
			// Every node starts hidden, and only the cases below unhide it, so any node type not
			// listed stays out of the tree.
			e.Cancel = true;

			ExpressionTreeNode node = e.Node;
			if (node.NodeType == ExpressionTreeNodeType.ObjectMember)
			{
				MemberExpressionTreeNode member = (MemberExpressionTreeNode)node;

				// A member passes when it is declared on WorkflowView or a type it inherits or
				// implements and has one of seven names, is named Variables on any type, is
				// declared on ActivityView or its bases with one of six names, or is UserId on
				// UserView; CreatedBy on WorkflowView shows, Name there stays hidden.
				if ((member.DeclaringType.IsAssignableFrom(typeof(WorkflowView))
					&&
					(
					member.MemberName == "CreatedAt" || member.MemberName == "CreatedBy" ||
					member.MemberName == "OwnedBy" ||  member.MemberName == "Statistics" ||
					member.MemberName == "UpdatedAt" || member.MemberName == "UpdatedBy" ||
					member.MemberName == "WorkflowInstanceId"
					)) ||
					(
					member.MemberName == "Variables" ||
					( member.DeclaringType.IsAssignableFrom(typeof(ActivityView))
					&&
					(
					member.MemberName == "ActivityInstanceId" || member.MemberName == "CreatedAt" ||
					member.MemberName == "CreatedBy" || member.MemberName == "UpdatedAt" ||
					member.MemberName == "UpdatedBy" || member.MemberName == "Status"
					)) ||
					( member.DeclaringType.IsAssignableFrom(typeof(SelleZo.Sequence.Obs.UserView)) &&
					( member.MemberName == "UserId" ))
					)
				)
				{
					e.Cancel = false;
					return;
				}
			}
			else
			{
				if (node.NodeType == ExpressionTreeNodeType.FormField)
				{
					e.Cancel = ((FormFieldExpressionTreeNode)node).FormField is SelleZo.Sequence.Forms.SubformField;
					return;
				}
				else if (node.NodeType == ExpressionTreeNodeType.DataField)
				{
					e.Cancel = false;
					return;
				}
				else if (node.NodeType == ExpressionTreeNodeType.EntityQuery)
				{
					e.Cancel = false;
					return;
				}
				else if (node.NodeType == ExpressionTreeNodeType.EntityProperty)
				{
					e.Cancel = false;
					return;
				}
				else if (node.NodeType == ExpressionTreeNodeType.WorkflowProperties
					|| node.NodeType == ExpressionTreeNodeType.ActivityProperties)
				{
					e.Cancel = false;
					return;
				}
				else if (node.NodeType == ExpressionTreeNodeType.Activity && !node.Expression.Contains("SourceActivity"))
				{
					e.Cancel = false;
					return;
				}
			}
		}

		protected void RegisterJSVariables()
		{
			// Emits a startup script defining a global workflowId with the current workflow's id,
			// for client script to read.
			StringBuilder script = new StringBuilder();
			script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			script.AppendFormat("var workflowId = \"{0}\";\n\t", Workflow.Id);
			script.Append("//-->\n</script>\n");
			ScriptManager.RegisterStartupScript(this, typeof(Page), "scriptVariables", script.ToString(), false);
		}

		internal bool ValidateStatistic()
		{
			// Returns the service's verdict on the builder's current text for this workflow;
			// nothing is saved here.
			IWorkflowStatisticsService srv = GetService<IWorkflowStatisticsService>();
            return srv.ValidateStatisticsExpression(Workflow.Id, workflowExpressionBuilder.Expression);
		}
	}
}
