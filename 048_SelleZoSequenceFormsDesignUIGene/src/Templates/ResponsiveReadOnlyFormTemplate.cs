/*
 * Responsive form variant that also omits the submit button and the edit flags.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class ResponsiveReadOnlyFormTemplate : ResponsiveFormTemplate
    {
        protected override bool IsReadOnly
        {
            get { return true; }
        }
    }
}
