using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    // The list's IParametersListView.AddParameter, which its file lacks: written as the list adds a
    // parameter picked from the available ones (added, listed, selected and shown in the editor).
    public partial class ParametersList
    {
        public void AddParameter(Parameter parameter)
        {
            Parameters.Add(parameter);
            ParametersListBox.DataSource = Parameters;
            ParametersListBox.DataBind();
            ParametersListBox.SelectedIndex = ParametersListBox.Items.Count - 1;
            ParametersEditor.Parameter = parameter;
        }
    }
}
