/*
 * Dashboard for one workflow category, driven by the categoryId, categoryType and categoryParentId
 * query values. Admins and developers always get in; other users get in when the administration
 * service's counts allow it. On PreRender the page emits client-side variables, sets the list and
 * help titles, and on the first request sets toolbar visibility, disabled styling and localized
 * labels. RegisterPopUpOptions runs after those flags are set, so modal dialogs are attached only
 * to buttons that are still enabled.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Data;
    using System.Text;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Administration;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Administration;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Studio.Resources;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Security;
    using SelleZo.Sequence.Web.Utility;

    /// <summary>
    /// Category List Dashboard.
    /// </summary>
    public partial class CategoryListDashboard : AdministrationSecuredPage
    {
        /// <summary>
        /// The value is re-read from the query string on every access, so each use costs a parse.
        /// </summary>
        protected Guid CategoryId
        {
            get
            {
                Guid cid;
                GuidUtil.TryParse(Request.QueryString["categoryId"], out cid);
                return cid;
            }
        }

        protected Guid CategoryType
        {
            get
            {
                Guid cid;
                GuidUtil.TryParse(Request.QueryString["categoryType"], out cid);
                return cid;
            }
        }

        /// <summary>
        /// Falls back to CategoryId when the query value is absent or empty. For example,
        /// ?categoryId=X with no categoryParentId gives X.
        /// </summary>
        protected Guid CategoryParentId
        {
            get
            {
                Guid parentId = Guid.Empty;
                GuidUtil.TryParse(Request.QueryString["categoryParentId"], out parentId);
                if (parentId == Guid.Empty)
                {
                    parentId = CategoryId;
                }

                return parentId;
            }
        }

        /// <summary>
        /// Admins and developers skip the database check entirely.
        /// </summary>
        protected override bool IsAccessAllowed()
        {
            return IsAdminOrDeveloper() || CheckAccessForUser();            
        }

        /// <summary>
        /// Only the last row's counts are kept. Access is granted when there are no items at all
        /// (CountAll 0) or at least one item is permitted: CountAll 5 with CountPermitted 0 is
        /// denied. If the reader returns no rows, both values stay null, every lifted comparison is
        /// false, and access is denied.
        /// </summary>
        private bool CheckAccessForUser()
        {
            var service = WorkflowElementHelper.AdministrationService;
            int? countSum = null;
            int? countPermitted = null;
            using (var reader = service.CheckAccessCategoriesAndWorkflows(CurrentUser.UserId, CategoryId, true))
            {
                while (reader.Read())
                {
                    countSum = reader.Get<int>("CountAll");
                    countPermitted = reader.Get<int>("CountPermitted");
                }

                return ((countSum > 0 && countPermitted > 0) || countSum == 0) ? true : false;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // These statements declare global client-side variables for the page's script. The
            // "categories" key lets the block be registered only once per page.
            StringBuilder startupScript = new StringBuilder();
            startupScript.AppendFormat("var categoryId = '{0}'; ", CategoryId.ToString());
            startupScript.AppendFormat("var categoryType = '{0}'; ", CategoryType.ToString());
            startupScript.AppendFormat("var categoryParentId = '{0}'; ", CategoryParentId.ToString());

            startupScript.AppendFormat("var categoryNameTextBoxId = '{0}'; ", categoryNameTextBox.ClientID);
            // The alert text goes through JsUtil.EncloseJsValueString. The other values are GUID
            // strings or a client ID placed inside single quotes.
            startupScript.AppendFormat("var approveMultipleDeleteAlert = {0}; ", JsUtil.EncloseJsValueString(RsAlerts.ApproveDelete));
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "categories", startupScript.ToString(), true);

            Master.HelpTitle = "Manage Categories";

            this.RegisterControlOnClient(categoryNameTextBox);

            // Titles, toolbar state and labels are set only on the first request; postbacks do not
            // redo this setup.
            if (!IsPostBack)
            {
                SetListTitle();

                // An empty id with the category node type is the all-workflows view, titled
                // RsText.AllWorkFlows in SetListTitle. Every editing action is hidden there.
                if (CategoryId == Guid.Empty && CategoryType == Cm.CategoryNodeTypeId)
                {
                    editCategoryNameImage.Visible = false;
                    addProcessImage.Visible = false;
                    createChildCategoryNew.Visible = false;
                    deleteSelectedItems.Visible = false;
                    createNewProcess.Visible = false;
                    deleteSelectedItems.Enabled = false;
                    deleteSelectedItemsDiv.Visible = false;
                    deleteSelectedItemsSpan.Visible = false;
                }
                else if (CategoryId == Guid.Empty && CategoryType == Cm.RootWorkspaceNodeTypeId)
                {
                    editCategoryNameImage.Visible = false;
                    addProcessImage.Enabled = false;
                    addProcessImageDiv.Style.Add("background-position", "0 -213px"); 

                    addProcessImageSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";
                    createNewProcess.Enabled = false;
                    createNewProcess.OnClientClick = string.Empty;

                    createNewProcessDiv.Style.Add("background-position", "0 -191px"); 
                    createNewProcessSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";  
                }

                // This applies on top of the branches above. A user let in by CheckAccessForUser
                // can view the list, but all four actions are disabled.
                if (!IsAdminOrDeveloper())
                {
                    addProcessImageDiv.Style.Add("background-position", "0 -213px");
                    addProcessImageSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";
                    createNewProcessDiv.Style.Add("background-position", "0 -191px");
                    createNewProcessSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";
                    createChildCategoryNewDiv.Style.Add("background-position", "0 -191px");
                    createChildCategoryNewSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";
                    deleteSelectedItemsDiv.Style.Add("background-position", "0 -191px");
                    deleteSelectedItemsSpan.Attributes["class"] = "dashboard-toolbar-item dashboard-toolbar-item-disabled";

                    addProcessImage.Enabled = false;
                    createNewProcess.Enabled = false;
                    createChildCategoryNew.Enabled = false;
                    deleteSelectedItems.Enabled = false;
                }

                // Labels and tooltips come from resources and are set whatever toolbar state was
                // chosen above.
                editCategoryNameImage.ToolTip = RsText.RenameCategoryTooltip;
                saveEditCategoryNameImage.ToolTip = RsText.SaveCategoryNameTooltip;

                addProcessImageSpan.InnerText = RsButtons.AddWorkflow;
                addProcessImageSpan.Attributes.Add("title", RsText.AddWorkFlowToCategoryTooltip);

                createNewProcessSpan.InnerText = RsButtons.CreateNewWorkflow;
                createNewProcessSpan.Attributes.Add("title", RsText.CreateNewWorkflow);

                createChildCategoryNewSpan.InnerText = RsButtons.CreateNewChildCategory;
                createChildCategoryNewSpan.Attributes.Add("title", RsText.CreateNewChildCategoryTooltip);

                deleteSelectedItemsSpan.InnerText = RsButtons.DeleteSelectedItems;
                deleteSelectedItemsSpan.Attributes.Add("title", RsText.DeleteSelectedItemsTooltip);

                searchButton.ToolTip = RsText.SearchTooltip;
                searchTextBox.Attributes.Add("title", RsText.SearchTooltip);

                // Tells the list control which input box filters its rows.
                ListDashboard.FilterControlClientId = searchTextBox.ClientID;
            }

            // Runs on every request, including postbacks, and reads the Enabled flags set above.
            RegisterPopUpOptions();
        }

        private void RegisterPopUpOptions()
        {
            if (addProcessImage.Enabled)
            {
                // The 730x675 dialog adds workflows to this category. When it closes, the callback
                // reloads the opener with the category id.
                var options = new ShowModalDialogOptions(this)
                                  {
                                      Url = string.Format("~/Administration/AddWorkflowSpaceToCategory.aspx?CategoryId={0}&CategoryName={1}", CategoryId, categoryNameTextBox.Text),
                                      Width = Unit.Pixel(730),
                                      Height = Unit.Pixel(675),
                                      Center = true,
                                      ShowStatusBar = false,
                                      Scrollable = true,
                                      Resizable = false,
                                      CancelPostBack = true,
                                      ClientCallback = "function() { ReloadOpenerAndClose(" + CategoryId.ToString().JavaScriptEncode() + "); }"
                                  };

                addProcessImage.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            }

            // Same pattern as above in a 320x175 dialog for creating a child category.
            if (createChildCategoryNew.Enabled)
            {
                var options = new ShowModalDialogOptions(this)
                                  {
                                      Url = string.Format("~/Administration/CreateChildCategory.aspx?CategoryId={0}", CategoryId),
                                      Width = Unit.Pixel(320),
                                      Height = Unit.Pixel(175),
                                      Center = true,
                                      ShowStatusBar = false,
                                      Scrollable = true,
                                      Resizable = false,
                                      CancelPostBack = true,
                                      ClientCallback = "function() { ReloadOpenerAndClose(" + CategoryId.ToString().JavaScriptEncode() + "); }"
                                  };
                createChildCategoryNew.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            }
        }

        /// <summary>
        /// The two root views with an empty id get fixed resource titles. Otherwise the category
        /// row gives the name. The name is HTML-encoded for the title label but put as-is into the
        /// rename text box. If no row is found, the title is left unchanged.
        /// </summary>
        private void SetListTitle()
        {
            var service = WorkflowElementHelper.AdministrationService;

            if (CategoryId == Guid.Empty && CategoryType == Cm.CategoryNodeTypeId)
            {
                Master.ListTitle = RsText.AllWorkFlows;
                return;
            }

            if (CategoryId == Guid.Empty && CategoryType == Cm.RootWorkspaceNodeTypeId)
            {
                Master.ListTitle = RsText.Workflows;
                return;
            }

            using (IDataReader reader = service.GetCategory(CategoryId))
            {
                while (reader.Read())
                {
                    string categoryName = reader.Get<string>("fldName");
                    Master.ListTitle = categoryName.HtmlEncode();
                    categoryNameTextBox.Text = categoryName;
                }
            }
        }

        /// <summary>
        /// Typed access to ListTitle and HelpTitle on the master. The cast fails if the page is
        /// given a different master.
        /// </summary>
        public new AdministrationListDashboard Master
        {
            get { return (AdministrationListDashboard)base.Master; }
        }
    }    
}
