/*
 * Declares a factory of recipient editor controls for edit or non-edit mode.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
    public interface IRecipientEditorFactory
    {
        RecipientControls Create(bool edit);
    }
}
