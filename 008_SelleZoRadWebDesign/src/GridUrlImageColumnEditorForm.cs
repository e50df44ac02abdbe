/*
 * Configures the URL picker used for image column URLs: it sets the dialog caption and a file
 * filter for common image formats plus all files.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    internal class GridUrlImageColumnEditorForm : UrlEditor
    {
        protected override string Caption
        {
            get
            {
                return "Select Url";
            }
        }

        protected override string Filter
        {
            get
            {
                return "Image Files(*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png|All Files(*.*)|*.*|";
            }
        }
    }
}
