/*
 * Declares a user control whose Page_Load handler does nothing.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    public class WhereFieldSelector : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
