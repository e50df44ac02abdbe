/*
 * Parses the same dialog options as DataSourcesOptions but points the dialog at the data model
 * options wizard page.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Compilation;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class DataModelOptionsWizardModalDialogOptions : DataSourcesOptions
	{
		public DataModelOptionsWizardModalDialogOptions(Control owner, string query)
			: base(owner, query)
		{
			Url = "~/Web/UI/Extensions/DataModel/DataModelOptionsWizard.aspx";
		}
	}
}
