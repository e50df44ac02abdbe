using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Monitoring;

using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	/// <summary>
	/// Represents the dashboard filter form designer.
	/// </summary>
	public sealed class DashboardFilterFormDesigner : StandaloneFormDesigner<DashboardFilterForm>
	{
		private Guid dashboardFilterId;
		private DashboardFilter dashboardFilter;

		/// <summary>
		/// Initializes a new instance of the <see cref="DashboardFilterFormDesigner"/> class and assigns the page.
		/// </summary>
		/// <param name="page"> Dashboard Filter Page.</param>
		public DashboardFilterFormDesigner(FormPage page) : base(page)
		{
			// A missing or malformed dashboardFilterId leaves the field as Guid.Empty; the factory
			// only builds this designer when the id is non-empty.
			GuidUtil.TryParse(Page.Request.QueryString["dashboardFilterId"], out this.dashboardFilterId);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DashboardFilterFormDesigner"/> class and assigns the page.
		/// </summary>
		/// <param name="page"> Dashboard Filter Page.</param>
		public DashboardFilterFormDesigner(FormFieldPage page) : base(page)
		{
			GuidUtil.TryParse(Page.Request.QueryString["dashboardFilterId"], out this.dashboardFilterId);
		}

		/// <summary>
		/// Loaded from the monitoring service on first access and cached for the designer's
		/// lifetime; a null result is fetched again on the next access.
		/// </summary>
		public DashboardFilter DashboardFilter
		{
			get
			{
                if (dashboardFilter == null)
                {
                    this.dashboardFilter = GetService<IMonitoringService>().GetDashboardFilter(dashboardFilterId);
                }
				return this.dashboardFilter;
			}
		}

		protected override Form CreateFormCore()
		{
			return null;
		}

		public override void RegisterClientVariables(StringBuilder scriptBuilder)
		{
			base.RegisterClientVariables(scriptBuilder);
			// Emitted in addition to the base variables so client script can add the filter id to
			// its own requests.
			scriptBuilder.AppendFormat("var dashboardFilterId = '{0}';\n", dashboardFilterId);
		}

		public override string[] GetDataSourceColumnsList()
		{
			return null;
		}

		protected override void SetBaseQueryString(NameValueCollection query)
		{
			// Added before the base keys, so the filter id comes first in every editor link, e.g.
			// "dashboardFilterId=...&formId=...".
			query.Add("dashboardFilterId", dashboardFilterId.ToString());
			base.SetBaseQueryString(query);
		}

		/// <summary>
		/// A narrower list than the base designer's, so the filter editor offers only these field
		/// types.
		/// </summary>
		public override IEnumerable<Type> GetSupportedFormFields()
		{
		    return new[]
		    {
		        typeof (TextBoxField),
		        typeof (ComboBoxField),
		        typeof (DateField),
		        typeof (OptionGroupField),
		        typeof (CheckBoxField),
		        typeof (ButtonField),
		        typeof (LabelControlField),
		    };
		}
	}
}
