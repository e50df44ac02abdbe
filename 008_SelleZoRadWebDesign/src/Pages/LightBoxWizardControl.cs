using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Base of the light box wizard's pages: the light box the wizard edits.</summary>
    public class LightBoxWizardControl : ControlWizardPage
    {
        protected RadLightBox LightBoxComponent
        {
            get { return (RadLightBox)Component; }
        }
    }
}
