/*
 * Collects a statistic's name, description and history interval on the first page of the
 * statistics wizard and checks that the name is unique within the workflow. DataBind fills the
 * fields from Statistic and stores its id in view state, which the name validator later uses to
 * skip the statistic's own entry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UI = System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using UIExtensions = SelleZo.Sequence.Design.Web.UI.UIExtensions;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
	public partial class StatisticDetails : WorkflowElementDesignerView<Workflow>
	{
		private WorkflowStatisticItem statisticItem;

		[Browsable(true)]
		public bool IsNew
		{
			get { return ViewState.Get<bool>("isNew"); }
			set { ViewState.Set<bool>("isNew", value); }
		}

		internal Guid StatisticId
		{
			get
			{
				// On first read Guid.Empty is stored, so the getter returns Guid.Empty until
				// DataBind records a real id.
				if (ViewState["statisticId"] == null)
					ViewState["statisticId"] = Guid.Empty;

				return (Guid)ViewState["statisticId"];
			}
			set { ViewState["statisticId"] = value; }
		}

		[Browsable(false)]
		public WorkflowStatisticItem Statistic
		{
			get { return statisticItem; }
			set { statisticItem = value; }
		}

		[Browsable(false)]
		protected Workflow Workflow
		{
			get { return Host.WorkflowElement; }
		}

		public string Name
		{
			get { return this.txtName.Text; }
		}

		public string Description
		{
			get { return this.txtDescription.Text; }
		}

		public HistoryInterval HistoryInterval
		{
			get 
            {
                byte val = 1;
                byte.TryParse(cmbHistoryInterval.SelectedValue, out val);
                return (HistoryInterval)val; 
            }
		}

		public override void DataBind()
		{
			base.DataBind();

			if (Workflow != null && Statistic != null)
			{
				txtName.Text = Statistic.Name;
				txtDescription.Text = Statistic.Description;
                // The interval comes from the workflow's statistics settings, not from the
                // statistic, so it is shared by all statistics of the workflow.
                cmbHistoryInterval.SelectedValue = Workflow.Statistics.HistoryInterval.ToString();
				StatisticId = Statistic.Id;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{

		}

		protected void cvName_ServerValidate(object source, ServerValidateEventArgs e)
		{
			System.Web.UI.ScriptManager sm = System.Web.UI.ScriptManager.GetCurrent(this.Page);

			// Names are compared with ==, so case matters. When editing, the statistic's own entry
			// is skipped: keeping A's name Total stays valid, while taking a name another item
			// already has fails.
			if (!IsNew)
				e.IsValid = !Workflow.Statistics.StatisticItems.Any(si => si.Id != StatisticId && si.Name == e.Value);
			else
				e.IsValid = !Workflow.Statistics.StatisticItems.Any(si => si.Name == e.Value);

            // During an async postback the error text is also exposed as the JavaScript string
            // nameAlreadyExists, prefixed with " - " and encoded for script.
            if (!e.IsValid && sm != null && sm.IsInAsyncPostBack)
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(StatisticDetails), "NameAlreadyExists",
                    "var nameAlreadyExists = \" - " + AntiXss.JavaScriptEncode(cvName.ErrorMessage, false) + "\";\n", true);
		}
	}
}
