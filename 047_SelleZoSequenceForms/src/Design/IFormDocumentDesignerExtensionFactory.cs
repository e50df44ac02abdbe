/*
 * Creates a designer extension bound to a given form document designer.
 */
namespace SelleZo.Sequence.Forms.Design
{
    public interface IFormDocumentDesignerExtensionFactory
    {
        IFormDocumentDesignerExtension CreateExtension(IFormDocumentDesigner formDocumentDesigner);
    }
}
