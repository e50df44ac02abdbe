namespace SelleZo.Sequence.Forms.Core
{
    /// <summary>
    /// Template of a form, linking back to its definition and holding its views.
    /// </summary>
    public interface IFormTemplate
    {
        IFormDefinition Form { get; }

        IFormViewTemplateCollection Views { get; }

        /// <summary>
        /// Returns the views that support the specified technology
        /// </summary>
        IFormViewTemplate[] GetSupportedViews(FormViewTechnology technology);
    }
}
