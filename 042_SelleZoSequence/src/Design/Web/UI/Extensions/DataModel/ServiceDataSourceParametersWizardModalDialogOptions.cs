/*
 * Dialog options that pass the owner and query string to the base and point them at the service
 * parameters wizard page.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using System.Web.UI;

	using SelleZo.Sequence.Design.Web.UI.WebControls;

	public class ServiceDataSourceParametersWizardModalDialogOptions : DataSourcesOptions
	{
		public ServiceDataSourceParametersWizardModalDialogOptions(Control owner, string query)
			: base(owner, query)
		{
			this.Url = "~/Web/UI/Extensions/DataModel/ServiceDataSourceParametersWizard.aspx";
		}
	}
}
