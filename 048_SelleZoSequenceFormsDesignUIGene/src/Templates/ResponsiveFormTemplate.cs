/*
 * Form template variant that renders as a place holder of div rows.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class ResponsiveFormTemplate : FormTemplate
    {
        protected override bool IsResponsive
        {
            get { return true; }
        }
    }
}
