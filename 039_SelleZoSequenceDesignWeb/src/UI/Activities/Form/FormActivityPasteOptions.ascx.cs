/*
 * A user control holding a hidden field and two radio buttons for the paste options of a form
 * activity. Just before base pre-render runs, it passes both radio buttons to
 * RegisterControlOnClient.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Activities.Form
{
    public class FormActivityPasteOptions : SequenceUserControl
    {
        #region Controls

        protected HiddenField SelectionHiddenField;
        protected RadioButton rdoCopyForm;
        protected RadioButton rdoDoNotCopyForm;

        #endregion

        #region Event Handlers

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(rdoCopyForm);
            this.RegisterControlOnClient(rdoDoNotCopyForm);

            base.OnPreRender(e);
        }

        #endregion
    }
}
