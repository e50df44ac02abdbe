using System;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// An extension attached to a form document designer by an
    /// <see cref="IFormDocumentDesignerExtensionFactory"/>; the designer disposes it with itself.
    /// </summary>
    public interface IFormDocumentDesignerExtension : IDisposable
    {
    }
}
