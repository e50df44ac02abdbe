/*
 * Renders a standalone frame that shows one message's details. It builds a three-row
 * header-and-frame table around a WorkflowExplorer control and, on the first request, points the
 * explorer at its message details view. Culture comes from the query string. The right-to-left
 * setting flips text direction, alignment and padding sides throughout the layout.
 * CreateChildControls must have run before OnLoad uses the explorer, and OnLoad forces that
 * itself.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.Configuration;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public partial class ShowMessage : AdministrationSecuredPage
    {
        private HtmlTable messageTable;
        private WorkflowExplorer explorer;

        /// <summary>
        /// Chooses the rtl or ltr direction, the alignment side and the padding side used in the
        /// layout below.
        /// </summary>
        private bool RightToLeft
        {
            get { return GlobalizationInfo.Current.IsRightToLeft; }
        }

        #region Methods

        /// <summary>
        /// Uses the culture and uiculture query values when either is present; otherwise it creates
        /// a context with default localization. If creating the context throws, the standard
        /// ASP.NET culture initialization runs instead. Example: ?culture=fa-IR alone passes fa-IR
        /// together with a null uiculture.
        /// </summary>
        protected override void InitializeCulture()
        {
            string culture = Request.QueryString["culture"];
            string uiculture = Request.QueryString["uiculture"];
            try
            {
                if (string.IsNullOrEmpty(culture) && string.IsNullOrEmpty(uiculture))
                {
                    GlobalizationContext.Create(LocalizationContext.Create());
                }
                else
                {
                    GlobalizationContext.Create(culture, LocalizationContext.Create(uiculture));
                }
            }
            catch
            {
                base.InitializeCulture();
            }
        }

        protected override void CreateChildControls()
        {
            long messageInstanceId = 0;
            if (Request.QueryString["messageInstanceId"] != null)
                    long.TryParse(Request.QueryString["messageInstanceId"].ToString(), out messageInstanceId);

            // Outer table: row one holds the title bar, row two a 5px gradient strip, and row
            // three the bordered area that contains the explorer.
            messageTable = new HtmlTable();
            messageTable.Border = 0;
            messageTable.ID = "messageTable";
            form1.Controls.Add(messageTable);
            messageTable.CellPadding = 0;
            messageTable.CellSpacing = 0;
            messageTable.Style.Add("width", "100%");
            messageTable.Style.Add("dir", RightToLeft ? "rtl" : "ltr");

            HtmlTableRow firstRow = new HtmlTableRow();
            messageTable.Rows.Add(firstRow);
            firstRow.Style.Add("background-image",
                               PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/Message/header_grad.gif");

            HtmlTableCell firstCell = new HtmlTableCell();
            firstCell.Style.Add("width", "100%");
            firstCell.Style.Add("text-align", RightToLeft ? "right" : "left");
            firstRow.Cells.Add(firstCell);

            // The inner title table lays out a 4px spacer, a 31px icon cell and the localized
            // title cell. Under right-to-left direction these appear in reversed visual order.
            HtmlTable tab = new HtmlTable();
            tab.CellPadding = 0;
            tab.CellSpacing = 0;
            tab.Style.Add("direction", RightToLeft ? "rtl" : "ltr");

            HtmlTableRow row = new HtmlTableRow();
            tab.Rows.Add(row);

            HtmlTableCell cell1 = new HtmlTableCell();
            cell1.Style.Add("width", "4px");
            row.Cells.Add(cell1);

            HtmlTableCell cell2 = new HtmlTableCell();
            cell2.Style.Add("width", "31px");
            row.Cells.Add(cell2);

            HtmlImage image = new HtmlImage();
            image.Src = "~/Shared Resources/Components/WorkflowExplorer/Images/Message/cmicon.gif";
            cell2.Controls.Add(image);

            HtmlTableCell cell3 = new HtmlTableCell();
            row.Cells.Add(cell3);
            cell3.Style.Add("text-align", RightToLeft ? "right" : "left");
            // Padding goes on the side next to the icon: left for left-to-right, right for
            // right-to-left.
            cell3.Style.Add(RightToLeft ? "padding-right" : "padding-left", "15px");
            cell3.Style.Add("color", "white");
            cell3.Style.Add("font-family", "Tahoma");
            cell3.Style.Add("font-size", "12px");
            cell3.Style.Add("font-weight", "bold");
            cell3.InnerText = AspGlobalResourceProvider.Instance.GetResourceString("Message");

            firstCell.Controls.Add(tab);

            HtmlTableRow secondRaw = new HtmlTableRow();
            messageTable.Rows.Add(secondRaw);
            secondRaw.Style.Add(
                "background-image",
                PathUtil.SharedResourcesVirtualPath +
                "Components/WorkflowExplorer/Images/Message/grad_top.gif");
            secondRaw.Style.Add("height", "5px");

            HtmlTableCell secondCell = new HtmlTableCell();
            secondRaw.Cells.Add(secondCell);

            HtmlTableRow thirdRow = new HtmlTableRow();
            messageTable.Rows.Add(thirdRow);

            HtmlTableCell thirdCell = new HtmlTableCell();
            thirdCell.Style.Add("width", "100%");
            thirdCell.Style.Add("border-left", "4px solid #cee8ff");
            thirdCell.Style.Add("border-right", "4px solid #cee8ff");
            thirdCell.Style.Add("border-bottom", "4px solid #cee8ff");
            thirdRow.Cells.Add(thirdCell);

            var table = new HtmlTable();
            table.CellSpacing = 0;
            table.CellPadding = 0;
            thirdCell.Controls.Add(table);

            HtmlTableRow detailsRow = new HtmlTableRow();
            table.Rows.Add(detailsRow);

            HtmlTableCell detailsCell = new HtmlTableCell();
            detailsRow.Cells.Add(detailsCell);

            // Created here but navigated only in OnLoad, so it must already be in the control tree
            // when OnLoad runs.
            explorer = new WorkflowExplorer();  
            detailsCell.Controls.Add(explorer);

            form1.Style.Add("text-align", "center");
        }

        
        protected override void OnLoad(EventArgs e)
        {
            // Forces CreateChildControls to run now so that explorer is not null below. Without
            // this, the controls could be built later in the lifecycle than this method needs
            // them.
            this.EnsureChildControls();

            base.OnLoad(e);

            // Navigation is requested only on the first request; postbacks request none here.
            // IsFrame is set before navigating so the view is opened in frame mode.
            if (!Page.IsPostBack)
            {
                // showing messagedetailsview
                explorer.IsFrame = true;
                explorer.NavigateToView("MessageDetailsView", new HttpWorkflowRequest(this.Context));
            }
        }

        #endregion // Methods
    }
} 
