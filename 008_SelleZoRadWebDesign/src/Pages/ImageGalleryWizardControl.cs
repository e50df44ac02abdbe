using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Base of the image gallery wizard's pages: the gallery the wizard edits.</summary>
    public class ImageGalleryWizardControl : ControlWizardPage
    {
        protected RadImageGallery ImageGalleryComponent
        {
            get { return (RadImageGallery)Component; }
        }
    }
}
