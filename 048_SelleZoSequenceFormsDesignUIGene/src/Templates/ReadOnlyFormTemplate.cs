/*
 * Form template variant that omits the submit button and the DataSource edit flags.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class ReadOnlyFormTemplate : FormTemplate
    {
        protected override bool IsReadOnly
        {
            get { return true; }
        }
    }
}
