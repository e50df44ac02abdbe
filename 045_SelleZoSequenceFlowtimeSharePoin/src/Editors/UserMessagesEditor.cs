/*
 * Edits a UserMessages web part on top of a filterable grid editor. CreateChildControls adds
 * drop-downs for the message state and the item kind, a due-alert number checked by a range
 * validator, and two search-area checkboxes. Enum choices are stored in the lists as their integer
 * values in text, and the properties convert between that text and the enums or int after
 * EnsureChildControls. SyncChanges fills the controls from the web part after the base does,
 * ApplyChanges writes them back after the base, and columns come from the MessagesService
 * GetColumns address.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Views;
    using System;
    using System.Web;
    using System.Web.ClientServices;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class UserMessagesEditor : FilterableGridEditor<UserMessagesGridControl>
    {
        private DropDownList viewTypeDropDownList;

        private DropDownList viewItemTypeDropDownList;

        private TextBox stopLightTextBox;

        private CheckBox displaySearchChk;

        private CheckBox expandSearchChk;

        #region Properties

        /// <summary>
        /// The getter parses the selected text into the enum. The setter formats with an int cast,
        /// the same format the list items use, so a stored value selects its own entry. A value
        /// without an entry makes SelectedValue throw ArgumentOutOfRangeException.
        /// </summary>
        protected MessageInstanceViewType MessageInstanceViewType
        {
            get
            {
                EnsureChildControls();

                MessageInstanceViewType viewType;

                Utility.EnumTryParse<MessageInstanceViewType>(viewTypeDropDownList.SelectedValue, out viewType);

                return viewType;
            }

            set
            {
                EnsureChildControls();

                viewTypeDropDownList.SelectedValue = ((int)value).ToString();
            }
        }

        /// <summary>
        /// Works like MessageInstanceViewType. The extra entry valued 0 parses to the enum value 0.
        /// </summary>
        protected MessageInstanceViewItemType MessageInstanceViewItemType
        {
            get
            {
                EnsureChildControls();

                MessageInstanceViewItemType viewItemType;

                Utility.EnumTryParse<MessageInstanceViewItemType>(viewItemTypeDropDownList.SelectedValue, out viewItemType);

                return viewItemType;
            }

            set
            {
                EnsureChildControls();

                viewItemTypeDropDownList.SelectedValue = ((int)value).ToString();
            }
        }

        /// <summary>
        /// int.TryParse leaves 0 for text it cannot parse, so an empty or non-numeric box reads as
        /// 0, while 250 reads as 250. The range validator, not this getter, limits the value to 0
        /// through 100000.
        /// </summary>
        protected int StopLight
        {
            get
            {
                EnsureChildControls();

                int stopLight;

                int.TryParse(stopLightTextBox.Text, out stopLight);

                return stopLight;
            }

            set
            {
                EnsureChildControls();

                stopLightTextBox.Text = value.ToString();
            }
        }

        protected bool ExpandSearchArea
        {
            get
            {
                EnsureChildControls();

                return expandSearchChk.Checked;
            }

            set
            {
                EnsureChildControls();

                expandSearchChk.Checked = value;
            }
        }

        protected bool DisplaySearch
        {
            get
            {
                EnsureChildControls();

                return displaySearchChk.Checked;
            }

            set
            {
                EnsureChildControls();

                displaySearchChk.Checked = value;
            }
        }

        protected override string Service
        {
            get
            {
                return ServicePath + "MessagesService.svc/GetColumns";
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateDropDownListEditorPart(
                "viewTypeDropDownList",
                RsManager.GetString("MessagesType"),
                true,
                out viewTypeDropDownList);            

            // Each resource key is the enum member name plus Messages, so InProgress looks up
            // InProgressMessages. Each item's value is the member's int value as text.
            viewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewType.InProgress + "Messages"), ((int)MessageInstanceViewType.InProgress).ToString()));
            viewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewType.Completed + "Messages"), ((int)MessageInstanceViewType.Completed).ToString()));
            viewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewType.Terminated + "Messages"), ((int)MessageInstanceViewType.Terminated).ToString()));
            viewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewType.MyActions + "Messages"), ((int)MessageInstanceViewType.MyActions).ToString()));

            CreateDropDownListEditorPart(
                "viewItemTypeDropDownList",
                RsManager.GetString("ItemType"),
                true,
                out viewItemTypeDropDownList);           

            // This combined entry has the fixed value 0 rather than a named member's value, so
            // choosing it makes MessageInstanceViewItemType read back the enum value 0.
            viewItemTypeDropDownList.Items.Add(new ListItem(RsManager.GetString("TaskAndNotification"), (0).ToString()));
            viewItemTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewItemType.Task.ToString()), ((int)MessageInstanceViewItemType.Task).ToString()));
            viewItemTypeDropDownList.Items.Add(new ListItem(RsManager.GetString(MessageInstanceViewItemType.Notification.ToString() ), ((int)MessageInstanceViewItemType.Notification).ToString()));

            // Compares the text as integers: 0 through 100000 inclusive pass, while 100001 or -1
            // fail and show the error message. A RangeValidator does not check an empty box, which
            // then reads as 0 through StopLight.
            RangeValidator val = new RangeValidator();

            val.MaximumValue = "100000";
            val.MinimumValue = ((byte)0).ToString();
            val.Type = ValidationDataType.Integer;

            // The leading <BR /> puts the message below the text box. Dynamic display reserves no
            // space for the message until validation fails.
            val.ErrorMessage = "<BR />" + RsManager.GetString("DueAlertRange");
            val.Display = ValidatorDisplay.Dynamic;

            CreateTextEditorPart(
                "stopLight",
                RsManager.GetString("DueAlert"),
                true,
                val,
                out stopLightTextBox);

            CreateBooleanEditorPart(
                "displaySearch",
                RsManager.GetString("DisplaySearch"),
                out displaySearchChk);

            CreateBooleanEditorPart(
                "expandSearchArea",
                RsManager.GetString("ShowSearchCollapse"),
                out expandSearchChk);
        }

        public override bool ApplyChanges()
        {
            // The base result is discarded. The return value depends only on whether WebPartToEdit
            // is a UserMessages.
            base.ApplyChanges();

            UserMessages messages = WebPartToEdit as UserMessages;

            if (messages != null)
            {
                messages.MessageInstanceViewItemType = MessageInstanceViewItemType;
                messages.MessageInstanceViewType = MessageInstanceViewType;

                messages.ExpandSearchArea = ExpandSearchArea;
                messages.DisplaySearch = DisplaySearch;

                messages.StopLight = StopLight;

                return true;
            }            

            return false;
        }

        public override void SyncChanges()
        {
            base.SyncChanges();

            UserMessages messages = WebPartToEdit as UserMessages;

            if (messages != null)
            {
                MessageInstanceViewItemType = messages.MessageInstanceViewItemType;
                MessageInstanceViewType = messages.MessageInstanceViewType;

                ExpandSearchArea = messages.ExpandSearchArea;
                DisplaySearch = messages.DisplaySearch;

                StopLight = messages.StopLight;
            }
        }
    }
}
