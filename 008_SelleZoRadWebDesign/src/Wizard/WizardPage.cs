using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the wizard pages: a user control placed on a tab of a <see cref="WizardTabControl"/>,
    /// which it reaches through Form, and through it the designer and the designed control.
    /// </summary>
    public class WizardPage : UserControl
    {
        /// <summary>The wizard the page is on; null until the page is placed on it.</summary>
        public WizardTabControl Form
        {
            get { return FindForm() as WizardTabControl; }
        }

        /// <summary>The control the wizard edits.</summary>
        public IComponent Component
        {
            get
            {
                WizardTabControl form = Form;
                return form != null ? form.Component : null;
            }
        }
    }
}
