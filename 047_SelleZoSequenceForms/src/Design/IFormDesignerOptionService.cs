namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents the form designer option service interface.
    /// </summary>
    public interface IFormDesignerOptionService
    {
        /// <summary>Gets the FormDesignerOptions instance.</summary>
        FormDesignerOptions Options { get; }
    }
}
