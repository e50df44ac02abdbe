namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Messaging;

    /// <summary>
    /// The container of a message's designer pages (details, recipients, advanced settings): the
    /// pages find it among their parents and share through it what one page sets and another reads.
    /// The localization mode ("0" default, "1" inherited, "2" per recipient) is kept in its view
    /// state; whether the message uses the rollback template and whether it is calculated per
    /// recipient are read from the details page's check boxes while that page is shown, and kept
    /// for the other pages. HasQueue is set on the container (in markup) for messages that go to a
    /// queue.
    /// </summary>
    public class MessageEditor : Control, INamingContainer
    {
        private const string UseTemplateCheckBoxId = "useTemplateCheckBox";
        private const string CalculatePerRecipientCheckBoxId = "calculatePerRecipientCheckBox";

        public string LocalizationMode
        {
            get { return (string)ViewState["LocalizationMode"] ?? ((byte)MessageLocalizationMode.Default).ToString(); }
            set { ViewState["LocalizationMode"] = value; }
        }

        public bool HasQueue
        {
            get { return ViewState["HasQueue"] != null && (bool)ViewState["HasQueue"]; }
            set { ViewState["HasQueue"] = value; }
        }

        public bool UseTemplate
        {
            get
            {
                CheckBox checkBox = FindCheckBox(this, UseTemplateCheckBoxId);
                if (checkBox != null)
                {
                    ViewState["UseTemplate"] = checkBox.Checked;
                }
                return ViewState["UseTemplate"] != null && (bool)ViewState["UseTemplate"];
            }
        }

        /// <summary>Null until the details page has been shown.</summary>
        public bool? IsCalculatedPerRecipient
        {
            get
            {
                CheckBox checkBox = FindCheckBox(this, CalculatePerRecipientCheckBoxId);
                if (checkBox != null)
                {
                    ViewState["IsCalculatedPerRecipient"] = checkBox.Checked;
                }
                return (bool?)ViewState["IsCalculatedPerRecipient"];
            }
        }

        public void SetLocalizationModeInherited()
        {
            LocalizationMode = ((byte)MessageLocalizationMode.Inherited).ToString();
        }

        /// <summary>
        /// Saves what each of the message's designer pages inside the container holds into the
        /// activity, in the pages' order (the message wizard's OK).
        /// </summary>
        public void SaveTo(Activity activity)
        {
            SaveTo(this, activity);
        }

        private static void SaveTo(Control parent, Activity activity)
        {
            foreach (Control control in parent.Controls)
            {
                MessageDesignerView view = control as MessageDesignerView;
                if (view != null)
                {
                    view.SaveTo(activity);
                }
                else
                {
                    SaveTo(control, activity);
                }
            }
        }

        private static CheckBox FindCheckBox(Control parent, string id)
        {
            foreach (Control control in parent.Controls)
            {
                CheckBox checkBox = control as CheckBox;
                if (checkBox != null && checkBox.ID == id)
                {
                    return checkBox;
                }
                checkBox = FindCheckBox(control, id);
                if (checkBox != null)
                {
                    return checkBox;
                }
            }
            return null;
        }
    }
}
