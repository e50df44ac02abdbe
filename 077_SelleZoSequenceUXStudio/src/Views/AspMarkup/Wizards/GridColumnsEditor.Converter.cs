using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Web.UI.Design.Controls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
    /// <summary>The template converter of a column, over the designer host of the surface the wizard edits.</summary>
    public partial class GridColumnsEditor
    {
        private GridColumnConverter GetColumnConverter(SelleZo.Rad.Web.UI.GridColumn column)
        {
            using (FormDesignSession session = GridWizardPage.DesignSurfacePage.CreateReadSession())
            {
                var host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
                return SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.GridColumnConverters.Create(column, host);
            }
        }
    }
}
