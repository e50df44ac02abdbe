/*
 * Code-behind for a user control whose load handler does nothing.
 */
using System;
using System.Web;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public class FormEditor : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
