namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    using System;
    using System.Web.UI;

    /// <summary>
    /// The container of an e-mail message's designer views (details, attachments, advanced properties),
    /// as the message editor is for a message's: the views find it among their parents and read the
    /// message from it. The message is asked of the page through EmailMessageNeeded the first time it
    /// is read in a request (the e-mail wizards hand the activity's own message). SaveTo saves what each
    /// view inside the container holds into a message, in the views' order.
    /// </summary>
    public class EmailEditor : Control, INamingContainer
    {
        private EmailMessage email;

        public event EventHandler EmailMessageNeeded;

        public EmailMessage Email
        {
            get
            {
                if (this.email == null)
                {
                    this.OnEmailMessageNeeded(EventArgs.Empty);
                }

                return this.email;
            }
            set
            {
                this.email = value;
            }
        }

        public void SaveTo(EmailMessage message)
        {
            SaveTo(this, message);
        }

        protected virtual void OnEmailMessageNeeded(EventArgs e)
        {
            var handler = this.EmailMessageNeeded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static void SaveTo(Control parent, EmailMessage message)
        {
            foreach (Control control in parent.Controls)
            {
                var view = control as EmailDesignerView;
                if (view != null)
                {
                    view.SaveTo(message);
                }
                else
                {
                    SaveTo(control, message);
                }
            }
        }
    }
}
