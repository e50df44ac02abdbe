/*
 * Shows a notification as a single table row: the first cell holds a success or failure icon and
 * the second holds the message text from a NotificationViewModel. CreateChildControls builds the
 * row. OnPreRender fills in the text and icon once, tracked in view state. Render applies sizes
 * and styling just before output, so the controls from CreateChildControls must already exist by
 * then.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Web.Utils;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public class NotificationView : Control, INotificationUIView
    {
        public object DataContext { get; set; }

        #region State

        /// <summary>
        /// Stored in view state, so the message and icon are assigned only on the first request
        /// that reaches OnPreRender and skipped on postbacks carrying that state.
        /// </summary>
        private bool IsInitialized
        {
            get { return ViewState.Get<bool>("IsInitialized"); }
            set { ViewState.Set("IsInitialized", value); }
        }

        #endregion

        #region Controls

        private Table notificationTable;

        private TableCell notificationImageCell;
        private TableCell notificationMessageCell;

        private Image notificationImage;

        #endregion

        /// <summary>
        /// Icons are resolved under the current theme's WorkflowExplorer image folder.
        /// </summary>
        private string ImagesPath
        {
            get { return PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            notificationTable = new Table();
            Controls.Add(notificationTable);

            TableRow notificationRow = new TableRow();
            notificationTable.Rows.Add(notificationRow);

            notificationImageCell = new TableCell();
            notificationRow.Cells.Add(notificationImageCell);

            notificationImage = new Image();
            notificationImageCell.Controls.Add(notificationImage);

            notificationMessageCell = new TableCell();
            notificationRow.Cells.Add(notificationMessageCell);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!IsInitialized)
            {
                var model = this.DataContext as SelleZo.Sequence.Client.ViewModels.NotificationViewModel;
                notificationMessageCell.Text = model.Message;

                // None hides the icon cell so the message fills the row. Any image type other than
                // Succeeded gets the failure icon.
                if (model.ImageType != NotificationImageType.None)
                {
                    notificationImageCell.Visible = true;
                    if (model.ImageType == NotificationImageType.Succeeded)
                    {
                        notificationImage.ImageUrl = ImagesPath + "notif_succeed.png";
                    }
                    else
                    {
                        notificationImage.ImageUrl = ImagesPath + "notif_fail.png";
                    }
                }
                else
                {
                    notificationImageCell.Visible = false;
                }

                IsInitialized = true;
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Styling is reapplied on every render, independent of the one-time work in OnPreRender.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            PrepareControlForRendering();

            base.Render(writer);
        }

        private void PrepareControlForRendering()
        {
            notificationTable.CellPadding = 5;
            notificationTable.CssClass = "weNotificationViewTable";

            // The icon column is fixed at 28px and the message cell is set to 100%, so the text
            // takes the remaining width.
            notificationImageCell.Style.Add("width", "28px");
            notificationImageCell.Attributes.Add("align", "center");
            // When no alternate text is set, the image still gets an empty alt attribute.
            notificationImage.GenerateEmptyAlternateText = true;

            notificationMessageCell.Style.Add("width", "100%");
        }
    }
}
