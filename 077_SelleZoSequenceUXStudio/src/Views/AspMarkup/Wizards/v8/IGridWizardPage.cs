/*
 * Declares the v8 wizard page contract with the same design surface page and Grid members.
 */
using SelleZo.Sequence.UXStudio.ViewModels;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.v8 {
    public interface IGridWizardPage {
      DesignSurfacePage DesignSurfacePage { get; }
      SelleZo.Sequence.Forms.Web.UI.Controls.Grid Grid { get; }
    }
}
