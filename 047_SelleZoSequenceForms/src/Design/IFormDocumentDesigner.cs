namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// The designer of a form document as documents and designer extensions see it; the
    /// <see cref="FormDocumentDesigner"/> implements it.
    /// </summary>
    public interface IFormDocumentDesigner
    {
    }
}
