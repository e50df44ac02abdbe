/*
 * Declares a statement view with settable auto-generation flag and statement text, plus read-only
 * parameters.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Web.UI.WebControls;

    internal interface IEntityDataSourceStatementView
    {
        bool AutoGen { get; set; }
        string Statement { get; set; }
        ParameterCollection Parameters { get; }
    }
}
