using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    /// <summary>
    /// The control picker of the control parameter editor: a label and the combo box of the
    /// surface's controls (filled in pre-render), above the default value of the static editor.
    /// </summary>
    public partial class ControlParameterEditor
    {
        private RadComboBox controlIdComboBox;

        protected override void CreateParameterValueControls()
        {
            controlIdLabel = new Label();
            controlIdLabel.ID = "ControlIdLabel";
            controlIdLabel.Text = "ControlID:";
            controlIdLabel.SkinID = "InputLabel";
            Controls.Add(controlIdLabel);

            controlIdComboBox = new RadComboBox();
            controlIdComboBox.ID = "ControlIdComboBox";
            controlIdComboBox.Width = Unit.Pixel(200);
            controlIdComboBox.AutoPostBack = true;
            controlIdComboBox.SelectedIndexChanged += OnControlIdComboBoxSelectedIndexChanged;
            Controls.Add(controlIdComboBox);

            AddLineBreak();

            base.CreateParameterValueControls();
        }
    }
}
