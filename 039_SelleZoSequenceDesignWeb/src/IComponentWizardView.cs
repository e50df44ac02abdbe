/*
 * Declares a designer view driven by a WizardForm, with flags saying whether save and cancel
 * events are attached automatically.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public interface IComponentWizardView : IComponentDesignerView
    {
        // Properties
        bool AutoAttachCancelEvents { get; }
        bool AutoAttachSaveEvents { get; }
        WizardForm Wizard { get; }
    }
}
