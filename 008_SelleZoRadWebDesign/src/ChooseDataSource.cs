/*
 * A wizard page that lists the data sources the designed data-bound control can use, with the
 * currently bound one preselected. Initialize reads the designer's DataSourceID and hands it, with
 * the component and designer, to the combo box control.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
	public partial class ChooseDataSource : WizardPage, IWizardPage
	{
		private string originalDataSourceID;

		public ChooseDataSource()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Save()
		{
		}

		public void Initialize()
		{
			originalDataSourceID = Designer.DataSourceID;
			FillDataSources(originalDataSourceID);
		}

		#endregion

		private void FillDataSources(string dataSourceID)
		{
			dataSourceComboBoxControl.Initialize(Component, dataSourceID, Designer);
		}

		private System.Web.UI.Design.WebControls.DataBoundControlDesigner Designer
		{
			// The cast requires the hosting form's designer to be a DataBoundControlDesigner; any
			// other designer throws an invalid cast here.
			get { return (System.Web.UI.Design.WebControls.DataBoundControlDesigner)this.Form.Designer; }
		}

		private void dataSourceComboBoxControl_SelectedIndexChanged(object sender, EventArgs e)
		{}
	}
}
