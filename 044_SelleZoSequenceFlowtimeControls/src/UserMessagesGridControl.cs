using SelleZo.Sequence.Web.Utility;
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Grid control used to display/search tasks (supports email) that the current user (logged in user) has.
    /// </summary>
    public class UserMessagesGridControl : FilterableGridControl, IVariablesSupportedGrid
    {


        /// <summary>
        /// Gets of sets the stop light value. This value is used to indicate the number of days
        /// until the work item expires when we colour the work item due out.
        /// </summary>
        /// <remarks>
        /// The unit of measurement is in "Days"
        /// </remarks>
        [WidgetOptionAttribute("stopLight")]
        public int StopLight
        {
            // Defaults to 15 days when nothing has been stored.
            get { return ViewState.Get(nameof(StopLight), 15); }
            set
            {
                // Raising the change only when the value differs keeps unchanged options out of
                // the list that is pushed to the widget after an async postback.
                if (value != StopLight)
                {
                    NotifyPropertyChanged("StopLight");
                }
                ViewState.Set<int>(nameof(StopLight), value);
            }
        }

        /// <summary>
        /// Gets or sets the criteria used to specify the current view of the work (User messages grid)
        /// </summary>
        [WidgetOptionAttribute("messageInstanceViewType")]
        public MessageInstanceViewType MessageInstanceViewType
        {
            get
            {
                int intValue;
                // Only a number that maps to a defined enum member is accepted; a name such as
                // "All" or an undefined number falls back to the stored value. The override is not
                // persisted.
                if (!String.IsNullOrEmpty(Page.Request.QueryString["MessageInstanceViewType"]) &&
                    Int32.TryParse(Page.Request.QueryString["MessageInstanceViewType"], out intValue) &&
                    Enum.IsDefined(typeof(MessageInstanceViewType), intValue))
                {
                    return (MessageInstanceViewType)intValue;
                }


                return ViewState.Get(nameof(MessageInstanceViewType), MessageInstanceViewType.All);
            }
            set
            {
                if (value != MessageInstanceViewType)
                {
                    NotifyPropertyChanged("MessageInstanceViewType");
                }
                ViewState.Set<MessageInstanceViewType>(nameof(MessageInstanceViewType), value);
            }
        }

        /// <summary>
        /// Gets or sets the criteria used to specify if it should display inbox messages, sent items or all
        /// </summary>
        [WidgetOptionAttribute("messageInstanceViewItemType")]
        public MessageInstanceViewItemType MessageInstanceViewItemType
        {
            get
            {
                // Unlike the view type, this value cannot be overridden from the query string.
                return ViewState.Get(nameof(MessageInstanceViewItemType), MessageInstanceViewItemType.Inbox);
            }
            set
            {
                if (value != MessageInstanceViewItemType)
                {
                    NotifyPropertyChanged("MessageInstanceViewItemType");
                }
                ViewState.Set<MessageInstanceViewItemType>(nameof(MessageInstanceViewItemType), value);
            }
        }


        /// <summary>
        /// Sets a value indicating whether search is displayed and available to user
        /// </summary>
        [WidgetOptionAttribute("displaySearch")]
        public bool DisplaySearch
        {
            get
            {
                // Search is shown unless it is turned off.
                return ViewState.Get(nameof(DisplaySearch), true);
            }
            set
            {
                if (value != DisplaySearch)
                {
                    NotifyPropertyChanged("DisplaySearch");
                }
                ViewState.Set<bool>(nameof(DisplaySearch), value);
            }
        }


        /// <summary>
        /// Sets a value indicating whether search area is expanded
        /// </summary>
        [WidgetOptionAttribute("expandSearchArea")]
        public bool ExpandSearchArea
        {
            get
            {
                return ViewState.Get(nameof(ExpandSearchArea), false);
            }
            set
            {
                if (value != ExpandSearchArea)
                {
                    NotifyPropertyChanged("ExpandSearchArea");
                }
                ViewState.Set<bool>(nameof(ExpandSearchArea), value);
            }
        }

        #region Private Members

        /// <summary>
        /// Container panel in which the widget is rendered
        /// </summary>
        protected override Panel ContainerPanel
        {
            get
            {
                return MessagesContainer;
            }
        }


        /// <summary>
        /// Full name of the client-side widget
        /// </summary>
        protected override string WidgetFullName
        {
            get
            {
                // Must match the client widget name defined in userMessagesGrid.min.js.
                return "$ft.SEQFT.UserMessages";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered after base.OnPreRender so it follows the shared widget library.
            Page.ClientScript.RegisterClientScriptInclude("userMessagesGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/userMessagesGrid.min.js"));
        }

        #endregion


        #region Private Fields

        /// <summary>
        /// Container for messages
        /// </summary>
        protected Panel MessagesContainer;


        #endregion


    }
}
