/*
 * Declares the service editor view's auto-generation flag, its parameter collection, and a
 * settable dictionary of available parameter types keyed by string.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Collections.Generic;
    using System.Web.UI.WebControls;

    internal interface IEntityDataSourceServiceEditorView
    {
        bool AutoGen { get; }
        ParameterCollection Parameters { get; }
        IDictionary<string, System.Type> AvailableParameters { get; set; }
    }
}
