/*
 * Shows a delegation notice, made of an icon, a cancel-reason message, a confirmation text and a
 * button that starts delegation, all driven by a DelegationStartConfirmationViewModel in
 * DataContext. CreateChildControls builds a two-row table, and OnPreRender fills the texts once,
 * guarded by a view-state flag. Render applies classes and right-to-left-aware padding and
 * alignment on every request. Custom SaveViewState and LoadViewState carry four model values
 * across postbacks, so the model is complete when the button's click runs StartDelegation.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.TransparentProxy.Views;
using SelleZo.Sequence.Client.Web.Extensions;
using SelleZo.Sequence.Globalization;
using System.Threading;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public class DelegationStartConfirmationView : Control, INamingContainer, IDelegationStartConfirmationUIView
    {
        Table tblNotification;
        TableCell tdNotificationImage;
        TableCell tdNotificationMessage;
        Image imgNotification;

        TableRow trDelegationStartConfirmation;
        Panel pnlDelegationStartConfirmation;
        Panel pnlDelegationStartButton;
        Button btnStartDelegation;
        Label lblDelegationStartConfirmation;

        public DelegationStartConfirmationView() { }

        #region IDelegationStartConfirmationUIView Members

        public object DataContext { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Stored in view state so the texts and image are set from the model only on the first
        /// request; later requests keep them from view state.
        /// </summary>
        private bool IsInitialized
        {
            get { return ViewState.Get<bool>("IsInitialized"); }
            set { ViewState.Set("IsInitialized", value); }
        }

        string ImagesPath
        {
            get { return PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/"; }
        }

        string ThemePath
        {
            get { return PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
        }

        /// <summary>
        /// Reads text direction from the current thread's UI culture; the button alignment below
        /// uses GlobalizationInfo.Current instead.
        /// </summary>
        protected bool IsRightToLeft
        {
            get { return Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft; }
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Packs base view state and four model values into an array in the slot order
        /// LoadViewState reads back: base, Request, OriginalRecipientUserId,
        /// OriginalRecipientDisplayName, MessageType. It requires DataContext to be a
        /// DelegationStartConfirmationViewModel.
        /// </summary>
        protected override object SaveViewState()
        {
            var model = DataContext as DelegationStartConfirmationViewModel;
            return new object[] {
                base.SaveViewState(),
                model.Request,
                model.OriginalRecipientUserId,
                model.OriginalRecipientDisplayName,
                model.MessageType,
            };
        }

        /// <summary>
        /// Restores each saved slot onto the view model and skips null slots, so the model must
        /// already be assigned to DataContext before view state loads. Slot 2 is unboxed as an int
        /// and slot 4 cast back to MessageType.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                DelegationStartConfirmationViewModel model = DataContext as DelegationStartConfirmationViewModel;
                if (state[0] != null)
                {
                    base.LoadViewState(state[0]);
                }
                if (state[1] != null)
                {
                    SelleZo.Sequence.WorkflowRequest request = (SelleZo.Sequence.WorkflowRequest)state[1];
                    model.Request = request;
                }
                if (state[2] != null)
                {
                    model.OriginalRecipientUserId = (int)state[2];
                }
                if (state[3] != null)
                {
                    model.OriginalRecipientDisplayName = (string)state[3];
                }
                if (state[4] != null)
                {
                    model.MessageType = (SelleZo.Sequence.Messaging.MessageType)state[4];
                }
            }
            return;
        }

        /// <summary>
        /// The first table row holds the icon and the message cell. The second holds an empty cell
        /// under the icon and a panel with the confirmation label and a button panel. The button
        /// gets its fixed ID and click handler here so the postback event is routed after the
        /// rebuild.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            tblNotification = new Table();
            Controls.Add(tblNotification);
            TableRow trImage = new TableRow();
            tblNotification.Rows.Add(trImage);
            tdNotificationImage = new TableCell();
            trImage.Cells.Add(tdNotificationImage);
            imgNotification = new Image();
            tdNotificationImage.Controls.Add(imgNotification);

            tdNotificationMessage = new TableCell();
            trImage.Cells.Add(tdNotificationMessage);

            trDelegationStartConfirmation = new TableRow();
            tblNotification.Rows.Add(trDelegationStartConfirmation);
            trDelegationStartConfirmation.Cells.Add(new TableCell());
            TableCell tcDelegationStartConfirmation = new TableCell();
            trDelegationStartConfirmation.Cells.Add(tcDelegationStartConfirmation);

            pnlDelegationStartConfirmation = new Panel();
            tcDelegationStartConfirmation.Controls.Add(pnlDelegationStartConfirmation);

            lblDelegationStartConfirmation = new Label();
            pnlDelegationStartConfirmation.Controls.Add(lblDelegationStartConfirmation);

            pnlDelegationStartButton = new Panel();
            pnlDelegationStartConfirmation.Controls.Add(pnlDelegationStartButton);
            btnStartDelegation = new Button();
            btnStartDelegation.ID = "btnStartDelegation";
            pnlDelegationStartButton.Controls.Add(btnStartDelegation);
            btnStartDelegation.Click += new EventHandler(btnStartDelegation_Click);
        }

        /// <summary>
        /// Sets the message cell to the model's cancel reason, the icon to the theme's delegation
        /// image, and the label and button texts, once only; the flag keeps later postbacks from
        /// repeating it.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!IsInitialized)
            {
                var model = DataContext as DelegationStartConfirmationViewModel;

                this.tdNotificationMessage.Text = model.CancelReason;

                imgNotification.ImageUrl = ThemePath + "notif_delegation.png";

                this.lblDelegationStartConfirmation.Text = model.DelegationStartConfirmationText;
                this.btnStartDelegation.Text = model.StartDelegationButtonText;
                IsInitialized = true;
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            PrepareControlForRendering();
            base.Render(writer);
        }
        #endregion

        #region Users Events
        /// <summary>
        /// Runs the model's StartDelegation command with no parameter.
        /// </summary>
        void btnStartDelegation_Click(object sender, EventArgs e)
        {
            var model = DataContext as DelegationStartConfirmationViewModel;
            model.StartDelegation.Execute(null);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Applied at render time, after view state is saved, so these styles are set again on
        /// every request.
        /// </summary>
        void PrepareControlForRendering()
        {
            //Table
            this.tblNotification.CellPadding = this.tblNotification.CellSpacing = 0;
            this.tblNotification.CssClass = "weDelegationMessage";

            //First (image) cell
            this.tdNotificationImage.CssClass = "image";
            if (this.IsRightToLeft)
            {
                // Padding mirrors for right-to-left, so the 15px gap always sits on the icon's
                // side facing the message.
                this.tdNotificationImage.Style.Add("padding", "15px 0px 0px 15px");
            }
            else
            {
                this.tdNotificationImage.Style.Add("padding", "15px 15px 0px 0px");
            }
            this.tdNotificationImage.Attributes.Add("align", "center");

            // No alternate text is set, so an empty alt attribute is emitted.
            this.imgNotification.GenerateEmptyAlternateText = true;

            this.pnlDelegationStartConfirmation.CssClass = "start-confirmation";

            // Button alignment follows the reading start: left for left-to-right, right for
            // right-to-left.
            if (!GlobalizationInfo.Current.IsRightToLeft)
            {
                this.pnlDelegationStartButton.Style.Add("text-align", "left");
            }
            else
            {
                this.pnlDelegationStartButton.Style.Add("text-align", "right");
            }

            this.lblDelegationStartConfirmation.CssClass = "confirmation";

            this.pnlDelegationStartButton.CssClass = "button-container";
            this.btnStartDelegation.CssClass = "start-button";
        }

        #endregion
    }
}
