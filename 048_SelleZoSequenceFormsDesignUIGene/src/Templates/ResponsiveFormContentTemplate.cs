/*
 * Content template variant that writes sqf-row div rows instead of table rows.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class ResponsiveFormContentTemplate : FormContentTemplate
    {
        protected override bool IsResponsive
        {
            get { return true; }
        }
    }
}
