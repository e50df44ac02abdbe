/*
 * Base for the message designer's views. It resolves the activity and the message being edited,
 * finds the enclosing message editor, wizard form and wizard page by walking up the control tree,
 * and supplies binary deserialization helpers. Subclasses override IsValid and GetSerializeObject;
 * the defaults report valid and return an empty string.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.UI;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Messaging;

    public class MessageDesignerView : ActivityDesignerView
    {
        private MessageEditor messageEditor;
        private WizardForm wizardForm;
        private WizardTemplatedPage currentPage;

        /// <summary>
        /// Assumes the host's workflow element is an OperationalActivity.
        /// </summary>
        protected OperationalActivity Activity
        {
            get
            {
                return (OperationalActivity)this.Host.WorkflowElement;
            }
        }

        protected Message Message
        {
            get
            {
                return this.GetMessage(this.Activity);
            }
        }

        /// <summary>
        /// True only when the query string has RollBackMessage=1 and the activity carries a
        /// rollback extension; GetMessage then returns the rollback message instead of the
        /// activity's own.
        /// </summary>
        protected bool IsRollBackMessage
        {
            get
            {
                return Request.QueryString["RollBackMessage"] == "1" && this.Activity.Extensions.Find<SendMessageActivityRollbackExtension>() != null;
            }
        }

        protected WorkflowElementDesigner<Activity> Designer
        {
            get
            {
                return Host.GetDesigner();
            }
        }

        /// <summary>
        /// Resolved on first use and cached; if no ancestor is a MessageEditor the result is null,
        /// and the search runs again on the next access.
        /// </summary>
        protected MessageEditor MessageEditor
        {
            get
            {
                if (this.messageEditor == null)
                {
                    this.messageEditor = this.GetMessageEditor(this);
                }

                return this.messageEditor;
            }
        }

        protected WizardForm WizardForm
        {
            get
            {
                if (wizardForm == null)
                {
                    wizardForm = this.GetWizardForm(this);
                }
                return wizardForm;
            }
        }

        protected WizardTemplatedPage CurrentPage
        {
            get
            {
                if (currentPage == null)
                {
                    currentPage = this.GetCurrentTemplatePage(this);
                }
                return currentPage;
            }
        }

        public virtual bool IsValid(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        internal virtual string GetSerializeObject()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null in rollback mode when the extension is missing, and otherwise when the
        /// activity has no message.
        /// </summary>
        protected Message GetMessage(Activity activity)
        {
            Message message = null;

            if (IsRollBackMessage)
            {
                SendMessageActivityRollbackExtension rollBackExt = ((OperationalActivity)activity).Extensions.Find<SendMessageActivityRollbackExtension>();

                if (rollBackExt != null)
                {
                    message = rollBackExt.Message;
                }
            }
            else
            {
                IMessageActivity messageActivity = (IMessageActivity)activity;

                if (messageActivity != null)
                {
                    message = messageActivity.Message;
                }
            }

            return message;
        }

        /// <summary>
        /// Reads one binary-formatted object from the bytes and casts it to T; a payload of another
        /// type throws InvalidCastException.
        /// </summary>
        protected T DeserializeObject<T>(byte[] data) where T : WorkflowElement
        {
            T newObj = default(T);

            using (var stream = new MemoryStream(data))
            {
                var bf = new BinaryFormatter();
                newObj = (T)bf.Deserialize(stream);
            }

            return newObj;
        }

        /// <summary>
        /// Same as DeserializeObject but without the WorkflowElement constraint, so it also covers
        /// collections and other types.
        /// </summary>
        protected T DeserializeObjectCollection<T>(byte[] data)
        {
            T coll = default(T);

            using (var stream = new MemoryStream(data))
            {
                var bf = new BinaryFormatter();
                coll = (T)bf.Deserialize(stream);
            }

            return coll;
        }

        /// <summary>
        /// The list created first is replaced by the deserialized one, so the payload must be a
        /// List&lt;T&gt;.
        /// </summary>
        protected List<T> DeserializeListObject<T>(byte[] data) where T : WorkflowElement
        {
            var destList = new List<T>();

            using (var stream = new MemoryStream(data))
            {
                var bf = new BinaryFormatter();
                destList = (List<T>)bf.Deserialize(stream);
            }

            return destList;
        }

        /// <summary>
        /// Checks the control itself, then each parent in turn, and returns the nearest
        /// MessageEditor, or null once the root is passed. GetWizardForm and GetCurrentTemplatePage
        /// walk the tree the same way.
        /// </summary>
        private MessageEditor GetMessageEditor(Control control)
        {
            if (control is MessageEditor)
            {
                return control as MessageEditor;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetMessageEditor(control.Parent);
        }

        private WizardForm GetWizardForm(Control control)
        {
            if (control is WizardForm)
            {
                return control as WizardForm;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetWizardForm(control.Parent);
        }

        private WizardTemplatedPage GetCurrentTemplatePage(Control control)
        {
            if (control is WizardTemplatedPage)
            {
                return control as WizardTemplatedPage;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetCurrentTemplatePage(control.Parent);
        }
    }
}
