/*
 * Replaces the combo box's client state with a JSON object that carries only the selected value,
 * the text, the enabled flag and the empty message, built from the control's current properties on
 * each save.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	public class ExtendedComboBox : SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox
	{
        protected override string SaveClientState()
        {
            var state = new SelleZo.Rad.Web.UI.RadComboBoxClientState();
            state.Value = this.SelectedValue;
            state.Text = this.Text;
            state.Enabled = this.Enabled;
            state.EmptyMessage = this.EmptyMessage;

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Serialize(state);
        }
	}
}
