/*
 * Page class built on SequencePage whose load handler is empty, adding no behavior.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.UXStudio
{
    public partial class FormOptionsWizard : SequencePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
