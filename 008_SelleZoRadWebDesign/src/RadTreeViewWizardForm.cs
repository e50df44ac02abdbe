/*
 * Wizard dialog for the tree view. It hands the starting page name and the designer to the base,
 * and shows data source, skins and node layout tabs.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
	public partial class RadTreeViewWizardForm : WizardTabControl
	{
		private readonly RadTreeViewDesigner designer;

		public override string Title
		{
			get { return "RadTreeView"; }
		}

		public RadTreeViewWizardForm(string selectedPage, RadTreeViewDesigner designer) : base(selectedPage, designer)
		{
			this.designer = designer;
			InitializeComponent();
		}
	}
}
