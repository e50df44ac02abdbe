/*
 * Declares a parameter list view with add-new and available-parameter switches and
 * single-parameter adding.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Web.UI.WebControls;

    internal interface IParametersListView
    {
        bool AllowAddNew { get; set; }
        bool ShowAvailableParameters { get; set; }

        void AddParameter(Parameter parameter);
    }
}
