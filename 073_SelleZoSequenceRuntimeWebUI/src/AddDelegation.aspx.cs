/*
 * Lets a user create or edit a delegation of their workflow templates to another user, and sends
 * the delegatee a message about it. On first load, the delegation's details and item rows come
 * from the delegation service. The list of accessible workflow spaces becomes a DataTable that is
 * kept in ViewState for every later postback. Grid edits are merged into that table with a per-row
 * status (Original, Added, Updated, Deleted). Page changes, validation and the check-all box all
 * go through that merge. On save, only rows whose status is not Original are sent to the service
 * as an XML fragment.
 */
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.IO;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime.Web.UI.Controls;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using RsManager = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager;
using SelleZo.Sequence.Runtime.Web.UI.Themes;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    /// <summary>
    /// Editing and creating delegations.
    /// </summary>
    public class AddDelegation : RuntimeBasePage, IPostBackEventHandler
    {
        protected Controls.Pager GridViewPager;
        protected HtmlElement HtmlTag;
        protected HtmlHead Head;
        protected HtmlForm DelegationForm;
        protected Label DelegationCaptionLabel;
        protected AddDelegationControl AddDelegationControl;
        protected CheckBox CheckAllTemplateCheckBox;
        protected Label CheckAllTemplateLabel;
        protected Controls.PostBackEventHandlerUpdatePanel UpdatePanel;
        protected Controls.GridView ProcessGrid;
        protected CustomValidator ProcessGridCustomValidator;
        protected HtmlGenericControl pager;
        protected HtmlGenericControl Add;
        protected HtmlGenericControl addButtonText;
        protected HtmlGenericControl Cancel;
        protected HtmlGenericControl cancelButtonText;
        /// <summary>
        /// Check-all request read by UpdateRowsDataSet for rows outside the grid's current page:
        /// "1" checks them, "2" unchecks them, and any other value leaves them as they are; it is
        /// reset to "0" after each merge.
        /// </summary>
        protected HtmlInputHidden stateCheckAll;
        /// <summary>
        /// Set to "1" by UpdateRowsDataSet when at least one row of the table is checked after the
        /// merge, otherwise "0".
        /// </summary>
        protected HtmlInputHidden checkWorkFlow;

        /// <summary>
        /// Resolved from the engine on every access rather than cached in a field.
        /// </summary>
        private IDelegationService DelegationService
        {
            get
            {
                return Engine.GetServiceWithCheck<IDelegationService>();
            }
        }

        private IObsService ObsService
        {
            get
            {
                return Engine.GetServiceWithCheck<IObsService>();
            }
        }

        /// <summary>
        /// Selected user id.
        /// </summary>
        protected int UserId
        {
            get
            {
                // Resolved once and kept in ViewState, so the id stays the same across postbacks
                // even when the query string changes.
                if (ViewState["UserId"] == null)
                    ViewState["UserId"] = GetUserId();

                int userId;
                // A stored value that is not a valid integer yields 0.
                int.TryParse(ViewState["UserId"].ToString(), out userId);
                return userId;
            }
        }

        /// <summary>
        /// The ID of the current delegator if some credentials are used.
        /// </summary>
        protected int OriginalUserId
        {
            // Compared with UserId in CheckPermission to decide whether the caller acts for
            // themselves or for a user they manage.
            get { return sequenceAuthenticated.OriginalUserId; }
        }

        /// <summary>
        /// Selected delegation id.
        /// </summary>
        protected int DelegationId
        {
            get
            {
                int delegationId;
                // A missing or non-numeric query value yields 0, which the page treats as creating
                // a new delegation rather than editing one.
                int.TryParse(Request.QueryString["DelegationId"], out delegationId);

                return delegationId;
            }
        }

        /// <summary>
        /// Delegation details.
        /// </summary>
        protected DelegationDetails Details
        {
            get
            {
                // The details are stored under the ViewState key "DelegationId", so the first
                // access loads them and later accesses read the stored object; the result is null
                // for a new delegation or when no row was found.
                EnsureDelegationDetails();
                return ViewState["DelegationId"] as DelegationDetails;
            }
        }

        /// <summary>
        /// GridView DataTable.
        /// </summary>
        protected DataTable DelegationTable
        {
            get
            {
                // Built once per page lifetime and then round-tripped through ViewState, so edits
                // made on earlier postbacks survive until save.
                EnsureDelegationTable();
                return ViewState["DelegationTable"] as DataTable;
            }
        }

        /// <summary>
        /// Page number.
        /// </summary>
        protected int CurrentPage
        {
            get
            {
                // Page 0 is used until the grid's page index has changed at least once.
                if (ViewState["CurrentPage"] == null)
                    return 0;

                int currentPage;
                int.TryParse(ViewState["CurrentPage"].ToString(), out currentPage);
                return currentPage;
            }
            set
            {
                ViewState["CurrentPage"] = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current UI culture reads from right to left.
        /// </summary>
        protected bool IsRightToLeft
        {
            get { return System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft; }
        }

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            GridViewPager = new Controls.Pager();
            GridViewPager.ID = "GridViewPager";
            // The pager is recreated on every request so that its page-change event is wired up
            // again before postback events are raised.
            pager.Controls.Add(GridViewPager);

            // Column 0 holds the selection checkbox and has no localized header; columns 1 to 3
            // get localized headers.
            ProcessGrid.Columns[1].HeaderText = " " + RsManager.GetString("Process");
            ProcessGrid.Columns[2].HeaderText = " " + RsManager.GetString("DelegationType");
            ProcessGrid.Columns[3].HeaderText = " " + RsManager.GetString("SendEmails");

            addButtonText.InnerText = RsManager.GetString("Save");
            // Page_ClientValidate runs the ASP.NET client validators first, so the postback with
            // the argument "Save" (the argument RaisePostBackEvent matches) is only issued when
            // client validation passes.
            Add.Attributes.Add("onclick", "if (Page_ClientValidate()){ __doPostBack(\"" + UpdatePanel.UniqueID + "\",\"Save\");}");

            cancelButtonText.InnerText = RsManager.GetString("Cancel");
            Cancel.Attributes.Add("onclick", "window.close();");
            GridViewPager.OnPageIndexChanging += new EventHandler<GridViewPageEventArgs>(OnGridViewPageIndexChanging);
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs before any state is set so that a caller without rights gets the error page
            // instead of the form.
            CheckPermission();

            // Control values are filled only on the first request; on postbacks they keep what the
            // user entered.
            if (!IsPostBack)
            {
                AddDelegationControl.UserId = UserId;

                if (Details != null)
                {
                    AddDelegationControl.DelegateeId = Details.DelegateeId;
                    // Stored dates are in engine time and shown in the current user's time;
                    // OnSaveClick converts them back with the reverse call.
                    AddDelegationControl.StartDate = Engine.EngineTimeToCurrentUserTime(Details.StartDate);
                    if (Details.EndDate != null)
                        AddDelegationControl.EndDate = Engine.EngineTimeToCurrentUserTime(Details.EndDate.Value);
                }
                else
                {
                    AddDelegationControl.StartDate = null;
                    AddDelegationControl.EndDate = null;
                }
            }
        }

        /// <summary>
        /// Handles the pre render event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Set the HTML tag direction
            if (HtmlTag != null && IsRightToLeft)
                HtmlTag.Attributes["dir"] = "rtl";

            // Checked again here, after postback events have run, right before any data is bound
            // and rendered.
            CheckPermission();

            // Set the page text
            if (!IsPostBack)
            {
                SetPageText();
            }

            // The grid is rebound on every request from the ViewState table, so what is shown
            // always matches the merged state, including after a page change or a check-all.
            BindData();
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            // Load the stylesheets.
            var styleSheets = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(PathUtil.ThemeName).GetPortalStylesheets();
            // Registered at PreRenderComplete, so the theme stylesheets are added after all other
            // pre-render work has finished.
            styleSheets.ToList().ForEach(RegisterStyleSheet);
        }
        /// <summary>
        /// Handles the CheckedChanged event of the CheckAllTemplateCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected void OnCheckAllTemplateCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Acts on every row of the table, not only the visible page; rows whose checked state
            // changes get a new status, so that the save sends them.
            if (CheckAllTemplateCheckBox.Checked)
                CheckAllWorkflows();
            else
                UncheckAllWorkflows();
        }

        /// <summary>
        /// Grid view page index change.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewPageEventArgs"  /> instance containing the event data.</param>
        protected virtual void OnGridViewPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid holds only the current page's rows, so its edits must be merged into the
            // table before the page index changes; otherwise they would be lost when the grid is
            // rebound to the new page.
            UpdateRowsDataSet(true);
            ProcessGrid.PageIndex = e.NewPageIndex;

            CurrentPage = e.NewPageIndex;
        }

        /// <summary>
        /// Save delegation click.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An System.EventArgs object that contains the event data.</param>
        protected virtual void OnSaveClick(object sender, EventArgs e)
        {
            // Runs OnProcessGridServerValidate, which merges all grid edits into DelegationTable,
            // so the table is up to date before the rows are read below.
            Validate();

            if (IsValid && DelegationTable != null)
            {
                // A deferred query: it is only evaluated when the message body enumerates it,
                // after UpdateDelegation has been called.
                var selectedWorkflows = from dr in DelegationTable.AsEnumerable() where dr.Field<bool>(0) select dr;

                var startDate = AddDelegationControl.StartDate;
                var endDate = AddDelegationControl.EndDate;
                var delegateeId = 0;

                bool newDelegation;

                // DelegationId 0 means a new delegation, so the delegatee comes from the control;
                // when editing, the delegatee stored with the delegation is used.
                if (DelegationId == 0)
                {
                    newDelegation = true;
                    delegateeId = AddDelegationControl.DelegateeId;
                }
                else
                {
                    newDelegation = false;
                    delegateeId = Details.DelegateeId;
                }

                // The service is called only when a start date is set; the end date is optional
                // and is passed as null when empty. Example: a start date with no end date takes
                // the second call.
                if (startDate.HasValue)
                {
                    if (endDate.HasValue)
                    {
                        // DelegationId is passed even for a new delegation, where it is 0.
                        DelegationService.UpdateDelegation(CreateXmlString(), DelegationId, UserId, delegateeId,
                                Engine.CurrentUserTimeToEngineTime(startDate.Value),
                                Engine.CurrentUserTimeToEngineTime(endDate.Value));
                    }
                    else
                    {
                        DelegationService.UpdateDelegation(CreateXmlString(), DelegationId, UserId, delegateeId,
                                Engine.CurrentUserTimeToEngineTime(startDate.Value), null);
                    }
                }

                // The message goes only to a delegatee that resolves to an existing user.
                if (delegateeId != 0)
                {
                    User delegatee = ObsService.GetUserByUserId(delegateeId);
                    if (delegatee != null)
                    {
                        DelegationMessage message = new DelegationMessage();
                        // The subject template takes the delegator display name as its {0}
                        // argument; it reads "new" or "updated" depending on whether a delegation
                        // id was supplied.
                        string subjectDelegationRequest = newDelegation ? RsManager.GetString("DelegationNewSubject") : RsManager.GetString("DelegationUpdateSubject");
                        message.Subject = SqExpression.String(
                            string.Format(subjectDelegationRequest, AddDelegationControl.DelegatorDisplayName));
                        string newBody = CreateDelegationMessageBody(selectedWorkflows, newDelegation);
                        message.Body = SqExpression.String(newBody);
                        message.Mode = MessageMode.Barcode;
                        message.LocalizationMode = MessageLocalizationMode.Never;
                        UserRecipient recipient = new UserRecipient()
                        {
                            UserId = delegatee.UserId,
                            EscalationLevel = default(EscalationLevel),
                            OrganizationRoleName = null,
                            Name = delegatee.DisplayName
                        };
                        // A single recipient set with no condition, holding only the delegatee.
                        message.Recipients.Add(new RecipientSet { Condition = null, Recipients = { recipient } });
                        // The message instances are created on behalf of the delegating user, not
                        // the signed-in user.
                        message.CreateMessageInstances(Engine, UserId);
                    }
                }

                // Notify the opener and close the window.
                ScriptManager.RegisterStartupScript(UpdatePanel, typeof(UpdatePanel), "close", "try{ if(opener) { opener.$(opener.document).trigger('popupclose'); }} catch(err) {}  window.close();", true);
            }
        }

        /// <summary>
        /// ProcessGrid row data bound.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The System.Web.UI.WebControls.GridViewRowEventArgs instance containing the event data.</param>
        protected void ProcessGrid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows are skipped; only data rows carry the template
            // controls.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var processCheck = (CheckBox)e.Row.FindControl("checkProcess");
                var processName = (Label)e.Row.FindControl("nameProcess");
                var processId = (Label)e.Row.FindControl("idProcess");
                var processType = (DropDownList)e.Row.FindControl("typePermission");
                // The permission list holds exactly two items, in this order: item 0 is full
                // control and item 1 is message only. Their text is localized here at bind time.
                var fullControl = processType.Items[0];
                var messageOnly = processType.Items[1];
                var sendEmail = (CheckBox)e.Row.FindControl("sendEmail");

                processCheck.Checked = Boolean.Parse(DataBinder.Eval(e.Row.DataItem, "checked").ToString());
                // Names and ids are HTML-encoded before being placed in labels, because label text
                // is rendered without encoding.
                processName.Text = AntiXss.HtmlEncode(DataBinder.Eval(e.Row.DataItem, "workflowName").ToString());
                processId.Text = AntiXss.HtmlEncode(DataBinder.Eval(e.Row.DataItem, "workflowId").ToString());
                // The stored value must match an item value in the list, or setting SelectedValue
                // throws.
                processType.SelectedValue = DataBinder.Eval(e.Row.DataItem, "typePermission").ToString();
                fullControl.Text = RsManager.GetString("FullControl");
                messageOnly.Text = RsManager.GetString("MessageOnly");
                sendEmail.Checked = Boolean.Parse(DataBinder.Eval(e.Row.DataItem, "sendEmail").ToString());
            }
        }

        /// <summary>
        /// Delegation details.
        /// </summary>
        [Serializable]
        protected class DelegationDetails
        {
            /// <summary>
            /// User id.
            /// </summary>
            public int UserId { get; private set; }

            /// <summary>
            /// Delegatee id.
            /// </summary>
            public int DelegateeId { get; private set; }

            /// <summary>
            /// Start date.
            /// </summary>
            public DateTime StartDate { get; private set; }

            /// <summary>
            /// End date.
            /// </summary>
            public DateTime? EndDate { get; private set; }

            /// <summary>
            /// Send email.
            /// </summary>
            public bool? UpdateCheck { get; private set; }

            /// <summary>
            /// Is completed.
            /// </summary>
            public bool IsCompleted { get; private set; }

            /// <summary>
            /// Completion date.
            /// </summary>
            public DateTime? CompletionDate { get; private set; }

            private DelegationDetails()
            {

            }

            /// <summary>
            /// Returns the details of passed delegation.
            /// </summary>
            /// <param name="dataTable">Delegation data.</param>
            /// <returns>Details of delegation.</returns>
            internal static DelegationDetails GetDelegationDetails(DataTable dataTable)
            {
                // A null or empty table gives null, which the page reads as "no delegation to
                // edit".
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first row is used; the field names are the columns returned by the
                    // delegation service.
                    var firstRow = dataTable.AsEnumerable().FirstOrDefault();
                    return new DelegationDetails
                    {
                        UserId = firstRow.Field<int>("fldOrgEmp"),
                        DelegateeId = firstRow.Field<int>("fldReplaceEmp"),
                        StartDate = firstRow.Field<DateTime>("fldStartDate"),
                        EndDate = firstRow.Field<DateTime?>("fldEndDate"),
                        UpdateCheck = firstRow.Field<bool?>("fldUpdateCheck"),
                        IsCompleted = firstRow.Field<bool>("fldEndDelegation"),
                        CompletionDate = firstRow.Field<DateTime?>("fldCompletionDate")
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Gets user id from query string.
        /// </summary>
        private int GetUserId()
        {
            int userId;
            // The query-string user id is the default, but when an existing delegation is loaded
            // its own delegator id wins.
            int.TryParse(Request.QueryString["UserId"], out userId);
            if(Details != null)
            {
                userId = Details.UserId;
            }
            return userId;
        }

        /// <summary>
        /// Ensures the delegation details field is populated with current delegation details.
        /// </summary>
        private void EnsureDelegationDetails()
        {
            // Loads only once, and only when a delegation id was supplied; for a new delegation
            // the ViewState entry stays null and Details returns null.
            if (ViewState["DelegationId"] == null && DelegationId != 0)
            {
                var dataTable = DelegationService.GetDelegationById(DelegationId);
                ViewState["DelegationId"] = DelegationDetails.GetDelegationDetails(dataTable);
            }
        }

        /// <summary>
        /// Check if the current user can create delegation.
        /// </summary>
        private void CheckPermission()
        {
            try
            {
                // Allowed when the page targets the caller's own id, or a user in the caller's
                // managed organizational unit; any other target gets the insufficient-permissions
                // error page.
                if (UserId != OriginalUserId && !ObsService.GetUsersOfOUManager(OriginalUserId).Contains(UserId))
                {
                    Context.Items["__SequenceErrorMessageKey"] = "InsufficientPermissions";
                    Server.Execute("RuntimeError.aspx");

                    // Response.End stops the request by throwing ThreadAbortException, which the
                    // catch below absorbs so that it is not treated as a page error.
                    Response.End();
                }
            }
            catch (System.Threading.ThreadAbortException)
            { }
        }

        /// <summary>
        /// Bind this page with data.
        /// </summary>
        private void BindData()
        {
            ProcessGrid.EmptyTableRowText = RsManager.GetString("NoItems");
            ProcessGrid.DataSource = DelegationTable;
            ProcessGrid.DataBind();
            // Exposes the grid's page count to client script as the global variable pageCount.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "pageCount", "var pageCount = " + ProcessGrid.PageCount + ";", true);

            // The custom pager is fed from the stored page, the grid's page size and the total row
            // count, so it can draw its links on its own. Example: 25 rows with a page size of 10
            // gives three pages.
            GridViewPager.PageIndex = CurrentPage;
            GridViewPager.PageSize = ProcessGrid.PageSize;
            GridViewPager.ItemCount = DelegationTable.Rows.Count;
            GridViewPager.Update();
        }

        /// <summary>
        /// Create delegation message.
        /// </summary>
        /// <param name="selectedWorkflows"></param>
        /// <param name="newDelegation"></param>
        private string CreateDelegationMessageBody(EnumerableRowCollection<DataRow> selectedWorkflows, bool newDelegation)
        {
            var message = new StringBuilder();
            var obsService = Engine.GetServiceWithCheck<IObsService>();
            // The body uses the delegatee chosen in the control, while OnSaveClick may have sent
            // the message to the stored delegatee.
            IUserInfo delegatee = obsService.GetUserByUserId(AddDelegationControl.DelegateeId);
            DateTime? startDate = AddDelegationControl.StartDate;
            DateTime? endDate = AddDelegationControl.EndDate;
            var replaceUser = delegatee.DisplayName;
            // Dates are formatted as short dates in the current culture; the end-date phrase is
            // left empty when there is no end date.
            var startDateText = startDate.Value.ToShortDateString();
            var endDateText = endDate.HasValue ? string.Format("{0} {1}", RsManager.GetString("ToDateLower"), endDate.Value.ToShortDateString()) : string.Empty;
            IUserInfo delegateUser = obsService.GetUserByUserId(UserId);

            if (newDelegation)
                message.AppendFormat(RsManager.GetString("DelegationNewBody"), replaceUser, delegateUser.DisplayName, string.IsNullOrEmpty(delegateUser.Email) ? "" : "(" + delegateUser.Email + ")", startDateText, endDateText);
            else
                message.AppendFormat(RsManager.GetString("DelegationUpdateBody"), replaceUser, delegateUser.DisplayName, string.IsNullOrEmpty(delegateUser.Email) ? "" : "(" + delegateUser.Email + ")", startDateText, endDateText);

            message.Append("\n\n\n");

            // One block per checked row. A typePermission of 1 is shown as full control and any
            // other value as message only.
            foreach (var dataRow in selectedWorkflows)
            {
                message.AppendFormat("  {0}: {1}\n", RsManager.GetString("ProcessName"), dataRow.Field<string>("workflowName"));
                message.AppendFormat("  {0}: {1}\n", RsManager.GetString("DelegationType"), dataRow.Field<int>("typePermission") == 1 ? RsManager.GetString("FullControl") : RsManager.GetString("MessageOnly"));
                message.AppendFormat("  {0}: [{1}]\n\n", RsManager.GetString("SendEmails"), dataRow.Field<bool>("sendEmail") ? RsManager.GetString("Yes") : RsManager.GetString("No"));
            }

            return message.ToString();
        }

        /// <summary>
        /// Create XML string with modified rows in DataSet.
        /// </summary>
        private string CreateXmlString()
        {
            var xmlRows = new StringBuilder();

            // Yields an empty string when there is no table; otherwise it yields a Delegation
            // element, which may hold no rows.
            if (DelegationTable != null)
            {
                xmlRows.Append("<Delegation>");

                for (int i = 0; i < DelegationTable.Rows.Count; i++)
                {
                    // Uses column indexes: 1 workflowId, 3 typePermission, 4 sendEmail, 5
                    // statusRow. Only changed rows are sent, with their status as the enum name.
                    // Example: a row that was checked and then unchecked is sent with status
                    // Deleted.
                    if ((RowStatus)DelegationTable.Rows[i][5] != RowStatus.Original)
                    {
                        xmlRows.Append("<DelegationRow>");
                        xmlRows.AppendFormat("<workflowSpaceId>{0}</workflowSpaceId>", DelegationTable.Rows[i][1].ToString());
                        xmlRows.AppendFormat("<typeDelegation>{0}</typeDelegation>", DelegationTable.Rows[i][3].ToString());
                        xmlRows.AppendFormat("<sendEmail>{0}</sendEmail>", DelegationTable.Rows[i][4].ToString());
                        xmlRows.AppendFormat("<status>{0}</status>", ((RowStatus)DelegationTable.Rows[i][5]).ToString());
                        xmlRows.Append("</DelegationRow>");
                    }
                }

                xmlRows.Append("</Delegation>");
            }

            return xmlRows.ToString();
        }

        /// <summary>
        /// Update changed rows in data table.
        /// </summary>
        /// <param name="currentPageOnly">Only the current grid view page rows will be updated.</param>
        private void UpdateRowsDataSet(bool currentPageOnly)
        {
            int counter = 0;
            // Reset first, then set to "1" inside the loop as soon as any row ends up checked.
            checkWorkFlow.Value = "0";

            if (DelegationTable != null)
            {
                for (int i = 0; i < DelegationTable.Rows.Count; i++)
                {
                    // The grid's current page covers table rows from PageIndex*PageSize up to the
                    // next page's start. Example: page 2 with size 10 covers rows 20 to 29, which
                    // match grid rows 0 to 9 through counter.
                    if (i < ProcessGrid.PageIndex * ProcessGrid.PageSize ||
                        i >= ProcessGrid.PageIndex * ProcessGrid.PageSize + ProcessGrid.PageSize)
                    {
                        // Page changes merge only the visible rows; validation passes false so
                        // that a pending check-all request also reaches the rows on other pages.
                        if (currentPageOnly)
                            continue;

                        // Changes
                        if (stateCheckAll.Value == "1")
                        {
                            // Checking an unchecked row turns Original into Added and Deleted into
                            // Updated; Added and Updated rows keep their status.
                            if (bool.Parse(DelegationTable.Rows[i][0].ToString()) == false)
                            {
                                DelegationTable.Rows[i][0] = true;

                                switch ((RowStatus)DelegationTable.Rows[i][5])
                                {
                                    case RowStatus.Original: DelegationTable.Rows[i][5] = RowStatus.Added; break;
                                    case RowStatus.Deleted: DelegationTable.Rows[i][5] = RowStatus.Updated; break;
                                }
                            }
                        }
                        else if (stateCheckAll.Value == "2")
                        {
                            if (bool.Parse(DelegationTable.Rows[i][0].ToString()) == true)
                            {
                                DelegationTable.Rows[i][0] = false;

                                // Unchecking reverses the check transitions: Original becomes
                                // Deleted, Added returns to Original, and Updated becomes Deleted.
                                switch ((RowStatus)DelegationTable.Rows[i][5])
                                {
                                    case RowStatus.Original: DelegationTable.Rows[i][5] = RowStatus.Deleted; break;
                                    case RowStatus.Added: DelegationTable.Rows[i][5] = RowStatus.Original; break;
                                    case RowStatus.Updated: DelegationTable.Rows[i][5] = RowStatus.Deleted; break;
                                    default: DelegationTable.Rows[i][5] = RowStatus.Original; break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // counter runs from 0 upward over the visible rows only, which keeps it
                        // aligned with ProcessGrid.Rows.
                        this.UpdateCurrentRows(DelegationTable, i, counter++);
                    }

                    if (DelegationTable.Rows[i][0].ToString().ToLower() == "true")
                        checkWorkFlow.Value = "1";
                }

                // The request is consumed once it has been applied, so a later merge does not
                // apply it again.
                if (stateCheckAll.Value != "0")
                    stateCheckAll.Value = "0";
            }
        }

        /// <summary>
        /// Update DataSet row with GridView row.
        /// </summary>
        /// <param name="dataTable">Data table to update.</param>
        /// <param name="indexDataTable">Data table current row index.</param>
        /// <param name="indexGrid">GridView current row index.</param>
        private void UpdateCurrentRows(DataTable dataTable, int indexDataTable, int indexGrid)
        {
            var processCheck = (CheckBox)ProcessGrid.Rows[indexGrid].FindControl("checkProcess");
            var processType = (DropDownList)ProcessGrid.Rows[indexGrid].FindControl("typePermission");
            var sendEmail = (CheckBox)ProcessGrid.Rows[indexGrid].FindControl("sendEmail");

            // Check
            if (bool.Parse(dataTable.Rows[indexDataTable][0].ToString())
                != ((CheckBox)ProcessGrid.Rows[indexGrid].Cells[0].Controls[1]).Checked)
            {
                // The row was unchecked and is now checked: Original becomes Added, and Deleted
                // becomes Updated. Otherwise it was checked and is now unchecked: Original becomes
                // Deleted, and Added or Updated is undone.
                if (!bool.Parse(dataTable.Rows[indexDataTable][0].ToString()))
                {
                    switch ((RowStatus)dataTable.Rows[indexDataTable][5])
                    {
                        case RowStatus.Original: dataTable.Rows[indexDataTable][5] = RowStatus.Added; break;
                        case RowStatus.Deleted: dataTable.Rows[indexDataTable][5] = RowStatus.Updated; break;
                        default: dataTable.Rows[indexDataTable][5] = RowStatus.Original; break;
                    }
                }
                else
                {
                    switch ((RowStatus)dataTable.Rows[indexDataTable][5])
                    {
                        case RowStatus.Original: dataTable.Rows[indexDataTable][5] = RowStatus.Deleted; break;
                        case RowStatus.Added: dataTable.Rows[indexDataTable][5] = RowStatus.Original; break;
                        case RowStatus.Updated: dataTable.Rows[indexDataTable][5] = RowStatus.Deleted; break;
                        default: dataTable.Rows[indexDataTable][5] = RowStatus.Original; break;
                    }
                }

                dataTable.Rows[indexDataTable][0] = processCheck.Checked;
            }

            // Type
            if (dataTable.Rows[indexDataTable][3].ToString() != processType.SelectedValue)
            {
                // A type change marks a checked, unchanged row as Updated; Added and Deleted rows
                // keep their status, and unchecked rows are not sent at all.
                if (bool.Parse(dataTable.Rows[indexDataTable][0].ToString()) &&
                    (RowStatus)dataTable.Rows[indexDataTable][5] == RowStatus.Original)
                {
                    dataTable.Rows[indexDataTable][5] = RowStatus.Updated;
                }

                dataTable.Rows[indexDataTable][3] = processType.SelectedValue;
            }

            // Send Email
            if (bool.Parse(dataTable.Rows[indexDataTable][4].ToString())
                != sendEmail.Checked)
            {
                // The same rule as for the type applies to the send-email flag.
                if (bool.Parse(dataTable.Rows[indexDataTable][0].ToString()) &&
                    (RowStatus)dataTable.Rows[indexDataTable][5] == RowStatus.Original)
                {
                    dataTable.Rows[indexDataTable][5] = RowStatus.Updated;
                }

                dataTable.Rows[indexDataTable][4] = sendEmail.Checked;
            }
        }

        /// <summary>
        /// Set labels.
        /// </summary>
        private void SetPageText()
        {
            CheckAllTemplateLabel.Text = RsManager.GetString("CheckAllTemplates") + ":";

            ProcessGridCustomValidator.ErrorMessage = RsManager.GetString("ChooseOneWorkflow");
            // Only runs on the first request, so the caption and the page title reflect add or
            // edit mode for the whole page lifetime.
            if (Details == null)
            {
                DelegationCaptionLabel.Text = RsManager.GetString("AddDelegation");
            }
            else
            {
                DelegationCaptionLabel.Text = RsManager.GetString("EditDelegation");
            }
            Page.Title = DelegationCaptionLabel.Text;
        }

        /// <summary>
        /// Ensure that delegation table contains current delegation data.
        /// </summary>
        private void EnsureDelegationTable()
        {
            if (ViewState["DelegationTable"] == null)
            {
                var dataTable = new DataTable();
                // The column order matters: other methods address the columns by index 0 to 5 as
                // well as by name.
                dataTable.Columns.Add("checked", typeof(bool));
                dataTable.Columns.Add("workflowId", typeof(Guid));
                dataTable.Columns.Add("workflowName", typeof(string));
                dataTable.Columns.Add("typePermission", typeof(int));
                dataTable.Columns.Add("sendEmail", typeof(bool));
                dataTable.Columns.Add("statusRow", typeof(RowStatus));
                var service = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
                var workflowSpacesIds = GetWorkflowSpacesIds();
                var workflowSpaces = new List<WorkflowSpace>();

                // Each id from GetWorkflowSpacesIds is resolved to its workflow space one by one.
                foreach (var item in workflowSpacesIds)
                {
                    var workflowSpace = service.GetWorkflowSpace(item);
                    workflowSpaces.Add(workflowSpace);
                }

                if (DelegationId != 0)
                {
                    // The existing delegation's items are matched to each workflow space through a
                    // DataTable.Select filter on workflowSpaceId.
                    var delegationItems = DelegationService.SelectItemByDelegationId(DelegationId).Tables[0];

                    // Rows are ordered by alias, so grid positions and page slices stay stable
                    // across postbacks.
                    foreach (WorkflowSpace ws in workflowSpaces.OrderBy(ws => ws.Alias))
                    {
                        var sqlRows = delegationItems.Select("workflowSpaceId  = '" + ws.Id + "'");
                        var row = dataTable.NewRow();

                        if (sqlRows.Length == 0)
                        {
                            // A space not included in the delegation starts unchecked, with type 1
                            // and send-email on; these are the same defaults used for a new
                            // delegation.
                            row[0] = false;
                            row[1] = ws.Id;
                            row[2] = ws.Alias;
                            row[3] = 1;
                            row[4] = true;
                        }
                        else
                        {
                            row[0] = true;
                            row[1] = ws.Id;
                            row[2] = ws.Alias;
                            // Item column 1 holds the delegation type and column 2 holds the
                            // send-email flag.
                            row[3] = int.Parse(sqlRows[0][1].ToString());
                            row[4] = bool.Parse(sqlRows[0][2].ToString());
                        }

                        // Every row starts as Original, so the first save sends nothing unless the
                        // user changed something.
                        row[5] = RowStatus.Original;
                        dataTable.Rows.Add(row);
                    }
                }
                else
                {
                    foreach (WorkflowSpace ws in workflowSpaces.OrderBy(ws => ws.Alias))
                    {
                        var row = dataTable.NewRow();
                        row[0] = false;
                        row[1] = ws.Id;
                        row[2] = ws.Alias;
                        row[3] = 1;
                        row[4] = true;
                        row[5] = RowStatus.Original;
                        dataTable.Rows.Add(row);
                    }
                }

                ViewState["DelegationTable"] = dataTable;
            }
        }

        private ICollection<Guid> GetWorkflowSpacesIds()
        {
            IAccessControlService accessControl = ((IServiceProviderEx)Engine).GetService<IAccessControlService>();
            IWorkflowTemplatesViewService service = ((IServiceProviderEx)Engine).GetService<IWorkflowTemplatesViewService>();
            // Requests the templates on which the user may start, execute or view instances; only
            // the first page of 1024 templates is read.
            WorkflowTemplatesViewSettings settings = service.CreateViewSettings() as WorkflowTemplatesViewSettings;
            var runtime = accessControl.GetWorkflowModule().GetWorkflowRuntimeComponent();
            settings.AccessRights = new List<int>();
            settings.AccessRights.Add(runtime.Actions[WorkflowRuntimeAuthorizedActions.StartInstance.Name].Value);
            settings.AccessRights.Add(runtime.Actions[WorkflowRuntimeAuthorizedActions.ExecuteInstance.Name].Value);
            settings.AccessRights.Add(runtime.Actions[WorkflowRuntimeAuthorizedActions.ViewInstance.Name].Value);
            settings.PageNum = 1;
            settings.PageSize = 1024;
            ICollection<Guid> workflowSpacesIds;
            using (ObjectDataReader templates = service.GetView(settings))
            {
                // The reader is disposed after the ids have been copied into a list.
                workflowSpacesIds = templates.Cast<ObjectDataRecord>().Select(r => (Guid)r["WorkflowSpaceId"]).ToList();
            }
            return workflowSpacesIds;
        }

        /// <summary>
        /// Check all the workflows that are in the DelegationTable.
        /// </summary>
        private void CheckAllWorkflows()
        {
            if (DelegationTable != null)
            {
                foreach (DataRow row in DelegationTable.Rows)
                {
                    if (!row.Field<bool>("checked"))
                    {
                        // Same transitions as checking a row in UpdateCurrentRows: Original
                        // becomes Added, Deleted becomes Updated, and any other status returns to
                        // Original.
                        switch (row.Field<RowStatus>("statusRow"))
                        {
                            case RowStatus.Original: row.SetField<RowStatus>("statusRow", RowStatus.Added); break;
                            case RowStatus.Deleted: row.SetField<RowStatus>("statusRow", RowStatus.Updated); break;
                            default: row.SetField<RowStatus>("statusRow", RowStatus.Original); break;
                        }
                        row.SetField<bool>("checked", true);
                    }
                }
            }
        }

        /// <summary>
        /// Uncheck all the workflows that are in the DelegationTable.
        /// </summary>
        private void UncheckAllWorkflows()
        {
            if (DelegationTable != null)
            {
                foreach (DataRow row in DelegationTable.Rows)
                {
                    if (row.Field<bool>("checked"))
                    {
                        // Unchecking: Original becomes Deleted, Added returns to Original, Updated
                        // becomes Deleted, and any other status returns to Original.
                        switch (row.Field<RowStatus>("statusRow"))
                        {
                            case RowStatus.Original: row.SetField<RowStatus>("statusRow", RowStatus.Deleted); break;
                            case RowStatus.Added: row.SetField<RowStatus>("statusRow", RowStatus.Original); break;
                            case RowStatus.Updated: row.SetField<RowStatus>("statusRow", RowStatus.Deleted); break;
                            default: row.SetField<RowStatus>("statusRow", RowStatus.Original); break;
                        }
                        row.SetField<bool>("checked", false);
                    }
                }
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // The argument may carry comma-separated parts; only the first part is used, matched
            // without regard to case, and any other value is ignored.
            string[] eventArgsSplit = eventArgument.Split(',');

            switch (eventArgsSplit[0].ToLower())
            {
                case "save":
                    OnSaveClick(this, EventArgs.Empty);
                    break;
            }
        }

        protected void OnProcessGridServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            // A full merge, with visible rows read from the grid and the check-all request applied
            // to the others, so validation sees the user's complete selection.
            UpdateRowsDataSet(false);
            // The delegation needs at least one checked workflow; with none, validation fails and
            // OnSaveClick does nothing.
            if (!DelegationTable.AsEnumerable().Any(dr => dr.Field<bool>(0)))
                args.IsValid = false;
        }
    }
}
