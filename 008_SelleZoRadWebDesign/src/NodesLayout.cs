/*
 * A wizard page with three check boxes tied to SingleExpandPath, MultipleSelect and
 * AllowNodeEditing; Initialize loads each from the designed component and Save writes each back.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
	public partial class NodesLayout : WizardPage, IWizardPage
	{
		public NodesLayout()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Initialize()
		{
			singleExpandPathCheckBoxControl.Initialize(this.Component);
			multipleSelectCheckBoxControl.Initialize(this.Component);
			nodeEditingCheckBoxControl.Initialize(this.Component);
		}

		public void Save()
		{
			singleExpandPathCheckBoxControl.Save(this.Component);
			multipleSelectCheckBoxControl.Save(this.Component);
			nodeEditingCheckBoxControl.Save(this.Component);
		}

		#endregion
	}
}
