namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Defines methods to access internal
    /// designer elements.
    /// </summary>
    public interface IFormElementDesigner
    {
        /// <summary>
        /// Gets the <see cref="IFormElement"/> currently
        /// being designed.
        /// </summary>
        IFormElement FormElement { get; }
    }
}
