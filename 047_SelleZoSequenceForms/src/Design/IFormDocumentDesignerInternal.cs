/*
 * Callbacks a document uses to tell its designer about directive changes and element removal.
 */
namespace SelleZo.Sequence.Forms.Design
{
    internal interface IFormDocumentDesignerInternal
    {
        void OnControlDirectiveChanged();
        void OnRegisterDirectivesChanged();
        void OnFormElementRemoved(IFormElement element);
    }
}
