/*
 * Declares a wizard page that exposes its design surface page and a Grid.
 */
using SelleZo.Sequence.UXStudio.ViewModels;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards {
    public interface IGridWizardPage {
      DesignSurfacePage DesignSurfacePage { get; }
      SelleZo.Sequence.Forms.Web.UI.Controls.Grid Grid { get; }
    }
}
