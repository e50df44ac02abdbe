namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI;

    /// <summary>
    /// A designer view of the e-mail activity's message, as the message designer view is for a message:
    /// the activity is the host's element, the message the one of the e-mail editor the view sits in.
    /// SaveTo(EmailMessage) saves what the view holds into a message (the editor calls it on each view).
    /// </summary>
    public class EmailDesignerView : ActivityDesignerView
    {
        private EmailEditor emailEditor;

        protected Activity Activity
        {
            get { return this.Host.WorkflowElement; }
        }

        protected Workflow Workflow
        {
            get { return this.Activity.Workflow; }
        }

        protected EmailEditor EmailEditor
        {
            get
            {
                if (this.emailEditor == null)
                {
                    this.emailEditor = FindEditor(this);
                }

                return this.emailEditor;
            }
        }

        /// <summary>
        /// The message being edited; null when the view sits in no e-mail editor.
        /// </summary>
        protected EmailMessage Email
        {
            get { return this.EmailEditor == null ? null : this.EmailEditor.Email; }
        }

        public virtual void SaveTo(EmailMessage message)
        {
        }

        protected List<T> DeserializeListObject<T>(byte[] data) where T : WorkflowElement
        {
            using (var stream = new MemoryStream(data))
            {
                return (List<T>)new BinaryFormatter().Deserialize(stream);
            }
        }

        private static EmailEditor FindEditor(Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                var editor = parent as EmailEditor;
                if (editor != null)
                {
                    return editor;
                }
            }

            return null;
        }
    }
}
