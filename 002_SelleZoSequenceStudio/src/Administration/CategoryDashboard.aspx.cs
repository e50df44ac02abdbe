/*
 * Serves an administration dashboard that shows one category's items and toolbar. On the first
 * request it loads the category name. On every render it emits a block of JavaScript variables:
 * the ids, the page size, the culture and the localized texts. It then hides or disables toolbar
 * buttons for the two Guid.Empty views, selected by category type, and attaches popup-opening
 * scripts to the buttons that are still enabled. The item list is filled and edited through static
 * web methods that take all context as arguments: GetHierarchyItems pages through the subtree,
 * ChangeCategoryName renames, and RemoveSelectedItems and RemoveItems delete. Failures are logged
 * and reported as false, except in GetHierarchyItems, which logs and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Administration;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using System.Data;
using SelleZo.Sequence;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Administration
{
    public class CategoryDashboard : AdministrationSecuredPage
    {
        #region Controls
        /// <summary>
        /// The page framework fills these control fields from markup controls with matching ids.
        /// OnPreRender and the Enable*Button helpers depend on them being set before they run.
        /// </summary>
        protected HtmlGenericControl mainBody;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected Label categoryNameLabel;
        protected LinkButton editCategoryNameImage;
        protected LinkButton closeEditCategoryNameImage;
        protected RadTextBox categoryNameTextBox;
        protected HelpLinkButton helpLinkButton;
        protected LinkButton addProcessImage;
        protected HtmlGenericControl addProcessImageDiv;
        protected HtmlGenericControl addProcessImageSpan;
        protected LinkButton createNewProcess;
        protected HtmlGenericControl createNewProcessDiv;
        protected HtmlGenericControl createNewProcessSpan;
        protected LinkButton createChildCategoryNew;
        protected HtmlGenericControl createChildCategoryNewDiv;
        protected HtmlGenericControl createChildCategoryNewSpan;
        protected LinkButton deleteSelectedItems;
        protected HtmlGenericControl deleteSelectedItemsDiv;
        protected HtmlGenericControl deleteSelectedItemsSpan;
        protected HtmlInputText searchTextBox;
        protected Button searchButton;
        protected RadListView categoryItemsListView;
        protected HtmlInputButton loadMoreItemsBtn;
        #endregion

        #region Properties
        /// <summary>
        /// Parses the "categoryId" query-string value on every access. The TryParse result is
        /// ignored, so whatever GuidUtil.TryParse leaves in the out value is returned. Guid.Empty
        /// is the value the page treats as having no specific category.
        /// </summary>
        protected Guid CategoryId
        {
            get
            {
                Guid categoryId = Guid.Empty;

                GuidUtil.TryParse(Request.QueryString["categoryId"], out categoryId);

                return categoryId;
            }
        }

        /// <summary>
        /// Read the same way from "categoryType". It is only compared against CategoryNodeTypeId
        /// and RootWorkspaceNodeTypeId to choose the special Guid.Empty views.
        /// </summary>
        protected Guid CategoryType
        {
            get
            {
                Guid categoryType = Guid.Empty;

                GuidUtil.TryParse(Request.QueryString["categoryType"], out categoryType);

                return categoryType;
            }
        }

        /// <summary>
        /// Falls back to CategoryId when "categoryParentId" is missing or parses to Guid.Empty. For
        /// example, "?categoryId=A" with no parent returns A, so the tree-focus script gets A for
        /// both arguments.
        /// </summary>
        protected Guid CurrentCategoryParentId
        {
            get
            {
                Guid result = Guid.Empty;

                GuidUtil.TryParse(Request.QueryString["categoryParentId"], out result);

                if (result == Guid.Empty)
                {
                    result = CategoryId;
                }

                return result;
            }
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// Compared with CategoryType in OnPreRender and LoadCategory. GetHierarchyItems also
        /// stamps it onto rows of type 1.
        /// </summary>
        private static readonly Guid CategoryNodeTypeId
            = new Guid("EA372F91-0B96-4211-81FC-3D354FEFD032");

        private static readonly Guid RootWorkspaceNodeTypeId
            = new Guid("77555FC0-3D40-4F18-8D01-20EE91CAEF79");
        #endregion

        /// <summary>
        /// Sent to the client as the pageSize variable. GetHierarchyItems does not read this
        /// constant; it takes whatever pageSize its caller sends.
        /// </summary>
        private const int PageSize = 21;


        /// <summary>
        /// Order matters here: the special-case block calls EnableAddWorkflowButton(false) before
        /// the Enabled checks at the end. Because of that, a disabled button never gets a popup
        /// script reattached.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Left-to-right cultures get the "bodyLtr" class and no rtl direction. Right-to-left
            // cultures get "bodyRtl" and dir="rtl".
            mainBody.Attributes["class"] = GlobalizationInfo.Current.IsLeftToRight
                                                ? "bodyLtr"
                                                : "bodyRtl";

            mainBody.Attributes["dir"] = GlobalizationInfo.Current.IsLeftToRight
                                                ? null
                                                : "rtl";

                 // The empty-list template and the category name are set only on the first
                 // request, not on postbacks.
                 if (!IsPostBack)
            {
                categoryItemsListView.ClientSettings.DataBinding.EmptyDataTemplate
                    = "<span class='noItem'>" + RsText.NoDetailRecordsText + "</span>";

                LoadCategory(this.CategoryId);
            }

            #region Register Variables and Java Script Functions

            // Emitted so client calls can pass it back as the culture argument of
            // GetHierarchyItems. That method is static and builds its GlobalizationContext from
            // this argument.
            string culture = GlobalizationInfo.Current.UICulture.ToString();

            System.Text.StringBuilder pageVariablesDeclaration = new System.Text.StringBuilder();
            // Each value is written inside double quotes, so the client receives strings. Guids
            // use the default hyphenated format, and the page size arrives as var pageSize="21".
            pageVariablesDeclaration.Append("var currentCategoryId=\""
                + this.CategoryId.ToString()
                + "\";\n");
            pageVariablesDeclaration.Append("var currentCategoryParentId=\""
                + this.CurrentCategoryParentId.ToString()
                + "\";\n");
            pageVariablesDeclaration.Append("var currentCategoryType=\""
                + this.CategoryType.ToString()
                + "\";\n");
            pageVariablesDeclaration.Append("var pageSize=\""
                + PageSize 
                + "\";\n");
            pageVariablesDeclaration.Append("var culture=\""
                + culture 
                + "\";\n");
            pageVariablesDeclaration.Append("var addWorkFlowToCategoryTooltip=\""
                + RsText.AddWorkFlowToCategoryTooltip 
                + "\";\n");
            pageVariablesDeclaration.Append("var addWorkflowText=\""
                + RsButtons.AddWorkflow 
                + "\";\n");
            pageVariablesDeclaration.Append("var renameCategoryTooltip=\""
                + RsText.RenameCategoryTooltip 
                + "\";\n");
            pageVariablesDeclaration.Append("var createNewWorkflowTooltip=\""
                + RsText.CreateNewWorkflow 
                + "\";\n");
            pageVariablesDeclaration.Append("var createNewWorkflowText=\""
                + RsButtons.CreateNewWorkflow 
                + "\";\n");
            pageVariablesDeclaration.Append("var createNewChildCategoryTooltip=\""
                + RsText.CreateNewChildCategoryTooltip 
                + "\";\n");
            pageVariablesDeclaration.Append("var createNewChildCategoryText=\""
                + RsButtons.CreateNewChildCategory 
                + "\";\n");
            pageVariablesDeclaration.Append("var deleteSelectedItemsTooltip=\""
                + RsText.DeleteSelectedItemsTooltip 
                + "\";\n");
            pageVariablesDeclaration.Append("var deleteSelectedItemsText=\""
                + RsButtons.DeleteSelectedItems 
                + "\";\n");
            pageVariablesDeclaration.Append("var searchTooltip=\""
                + RsText.SearchTooltip 
                + "\";\n");
            pageVariablesDeclaration.Append("var loadMoreText=\""
                + RsButtons.LoadMore 
                + "\";\n");
            pageVariablesDeclaration.Append("var noDetailRecordsText=\""
                + RsText.NoDetailRecordsText
                + "\";\n");

            // EncloseJsValueString supplies the literal's delimiters itself. That is why no quotes
            // are appended around it, unlike the other variables.
            pageVariablesDeclaration.Append("var approveDeleteAlert="
                + JsUtil.EncloseJsValueString(RsAlerts.ApproveDelete) + ";\n");
            pageVariablesDeclaration.Append("var tooltipDelete =\""
                + RsText.DeleteItemTooltip 
                + "\";\n");

            #region set branches Node appearance

            // CurrentCategoryParentId falls back to CategoryId, so it is never empty when
            // CategoryId is set. The test therefore holds exactly when CategoryId is not
            // Guid.Empty. The call is appended to the same block, so it runs after the variables
            // it reads are declared.
            if (CategoryId != Guid.Empty && CurrentCategoryParentId != Guid.Empty)
            {
                pageVariablesDeclaration.Append(
                    "\n setFocusOnNodeInsideAdministrationTree(currentCategoryId, currentCategoryParentId);\n");
            }
            #endregion

            // The type and key identify the block; the final true makes ScriptManager wrap the
            // text in script tags.
            ScriptManager.RegisterClientScriptBlock(this, typeof(System.Web.UI.Page)
                    , "PageVariaplesAndFunctionsDeclaration"
                    , pageVariablesDeclaration.ToString(), true);

            #endregion

            #region adjust Dashboard style for Id passed is Guid.Empty 

            // Two special views exist. With the category node type, every edit control is hidden.
            // With the root workspace type, only renaming is hidden, and the two workflow buttons
            // are greyed out while child-category creation stays available. An empty id with any
            // other type keeps the full toolbar.
            if (CategoryId == Guid.Empty && CategoryType == CategoryNodeTypeId)
            {
                categoryNameLabel.Enabled = false;
                editCategoryNameImage.Visible = false;
                addProcessImage.Visible = false;
                createChildCategoryNew.Visible = false;
                deleteSelectedItems.Visible = false;
                createNewProcess.Visible = false;
                // Clears any click script the markup gave these buttons, so a hidden button
                // carries no handler.
                createNewProcess.OnClientClick = string.Empty;
                editCategoryNameImage.OnClientClick = string.Empty;

                deleteSelectedItems.Enabled = false;
                deleteSelectedItemsDiv.Visible = false;
                deleteSelectedItemsSpan.Visible = false;
            }
            else if (CategoryId == Guid.Empty && CategoryType == RootWorkspaceNodeTypeId)
            {
                editCategoryNameImage.Visible = false;

                // These helpers clear the button's OnClientClick and set Enabled to false. The
                // popup wiring below is skipped for the add button, and the add button keeps no
                // click script.
                EnableAddWorkflowButton(false);
                EnableCreateNewWorkflowButton(false);
            }

            #endregion

            editCategoryNameImage.ToolTip = RsText.RenameCategoryTooltip;
            closeEditCategoryNameImage.ToolTip = RsText.SaveCategoryNameTooltip;

            // In the category-node view addProcessImage is hidden but still Enabled, so a script
            // is assigned here. It is simply not rendered, because the button is not visible.
            if (addProcessImage.Enabled)
            {
                OpenWindowOptions options = new OpenWindowOptions(this);
                // The category name comes from categoryNameTextBox, which LoadCategory fills on
                // the first request.
                options.Url = string.Format("AddWorkflowSpaceToCategory.aspx?CategoryId={0}&CategoryName={1}", this.CategoryId, categoryNameTextBox.Text);
                options.Width = Unit.Pixel(680);
                options.Height = Unit.Pixel(660);
                options.Center = true;
                options.ShowToolBar = false;
                options.ShowLocation = false;
                options.ShowDirectories = false;
                options.ShowStatusBar = false;
                options.Scrollable = true;
                options.Resizable = false;
                options.CopyHistory = false;
                options.CancelPostBack = true;

                addProcessImage.OnClientClick = this.Page.ClientScript.GetOpenWindowReference(options);
            }
            // Same wiring for child-category creation, with a smaller window and only the category
            // id in the URL.
            if (createChildCategoryNew.Enabled)
            {
                OpenWindowOptions options = new OpenWindowOptions(this);
                options.Url = "CreateChildCategory.aspx?CategoryId=" + this.CategoryId;
                options.Width = Unit.Pixel(270);
                options.Height = Unit.Pixel(120);
                options.Center = true;
                options.ShowToolBar = false;
                options.ShowLocation = false;
                options.ShowDirectories = false;
                options.ShowStatusBar = false;
                options.Scrollable = true;
                options.Resizable = false;
                options.CopyHistory = false;
                options.CancelPostBack = true;

                createChildCategoryNew.OnClientClick = this.Page.ClientScript.GetOpenWindowReference(options);
            }
        }

        /// <summary>
        /// The special-case checks read the CategoryId and CategoryType properties rather than the
        /// categoryId argument. Only the database lookup uses the argument.
        /// </summary>
        private void LoadCategory(Guid categoryId)
        {
            IAdministrationService service = WorkflowElementHelper.AdministrationService;

            if (CategoryId == Guid.Empty && CategoryType == CategoryNodeTypeId)
            {
                categoryNameLabel.Text = RsText.AllWorkFlows;
                return;
            }

            if (CategoryId == Guid.Empty && CategoryType == RootWorkspaceNodeTypeId)
            {
                categoryNameLabel.Text = RsText.Workflows;
                return;
            }

            // Every row overwrites the same controls, so the last row wins. With no rows, the
            // label and text box keep their markup values.
            using (IDataReader reader = service.GetCategory(categoryId))
            {
                while (reader.Read())
                {
                    string name = reader.Get<string>("fldName");

                    // The label gets the HTML-encoded name, while the tooltip and the edit box get
                    // the raw name.
                    categoryNameLabel.Text = AntiXss.HtmlEncode(name);
                    categoryNameLabel.ToolTip = name;
                    categoryNameTextBox.Text = name;
                }
            }
        }

        private void RegisterClientScripts()
        {
            TextBox searchTextBox = (TextBox)this.FindControl("searchTextBox");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(searchTextBox);
        }

        /// <summary>
        /// Accepts up to 255 characters. A 255-character name is valid; a 256-character name is
        /// not.
        /// </summary>
        protected void OnNewLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = args.Value.Length <= 255;
        }

        /// <summary>
        /// No quotes are added around the encoded name here, so the emitted call relies on
        /// JavaScriptEncode producing a complete literal.
        /// </summary>
        protected void ChangeText(string newCategoryName)
        {
            string strScript = "";
            strScript = string.Format("ChangeText({0});", AntiXss.JavaScriptEncode( newCategoryName));

            // Registered under the key "ChangeText". A second registration with the same type and
            // key in one request is ignored, so only the first new name is emitted.
            ScriptManager.RegisterClientScriptBlock(
                this.Page,
                typeof(Page),
                "ChangeText",
                strScript.ToString(),
                true);
        }

        /// <summary>
        /// Refreshes the tree at the current CategoryId.
        /// </summary>
        protected void RefreshAdministrationTree()
        {
            string strScript = "";
            strScript = string.Format("refreshAdministrationTree({0});", AntiXss.JavaScriptEncode( this.CategoryId.ToString()));

            ScriptManager.RegisterClientScriptBlock(
                this.Page,
                typeof(Page),
                "refresh",
                strScript.ToString(),
                true);
        }

        /// <summary>
        /// Refreshes the tree at the given node instead. Both overloads share the key "refresh", so
        /// if both are called in one request only the first script is emitted.
        /// </summary>
        protected void RefreshAdministrationTree(Guid categoryParentId)
        {
            string strScript = "";
            strScript = string.Format("refreshAdministrationTree({0});", AntiXss.JavaScriptEncode( categoryParentId.ToString()));

            ScriptManager.RegisterClientScriptBlock(
                this.Page,
                typeof(Page),
                "refresh",
                strScript.ToString(),
                true);
        }

        /// <summary>
        /// Toggles Enabled, shifts the sprite's background-position and switches the caption class
        /// between "menu" and "menuDisabled". Disabling also clears OnClientClick. Enabling does
        /// not restore it; OnPreRender reattaches the popup only if the button is Enabled at that
        /// point.
        /// </summary>
        protected void EnableAddWorkflowButton(bool enable)
        {
            if (enable)
            {
                addProcessImage.Enabled = true;
                addProcessImageDiv.Style.Add("background-position", "2px 0px;");
                addProcessImageSpan.Attributes["class"] = "menu";
            }
            else
            {
                addProcessImage.Enabled = false;
                addProcessImage.OnClientClick = string.Empty;
                addProcessImageDiv.Style.Add("background-position", "-184px 0px;");
                addProcessImageSpan.Attributes["class"] = "menuDisabled";
            }
        }

        /// <summary>
        /// Same pattern as EnableAddWorkflowButton, with this button's own sprite offsets. When
        /// disabled, OnPreRender attaches no popup to it.
        /// </summary>
        protected void EnableCreateNewWorkflowButton(bool enable)
        {
            if (enable)
            {
                createNewProcess.Enabled = true;
                createNewProcessDiv.Style.Add("background-position", "-22px 0px;");
                createNewProcessSpan.Attributes["class"] = "menu";
            }
            else
            {
                createNewProcess.Enabled = false;
                createNewProcess.OnClientClick = string.Empty;
                createNewProcessDiv.Style.Add("background-position", "-207px 0px;");
                createNewProcessSpan.Attributes["class"] = "menuDisabled";
            }
        }

        /// <summary>
        /// Same pattern for the child-category button. Disabling it before OnPreRender's Enabled
        /// check means no popup script is attached.
        /// </summary>
        protected void EnableCreateNewChildButton(bool enable)
        {
            if (enable)
            {
                createChildCategoryNew.Enabled = true;
                createChildCategoryNewDiv.Style.Add("background-position", "-47px 0px;");
                createChildCategoryNewSpan.Attributes["class"] = "menu";
            }
            else
            {
                createChildCategoryNew.Enabled = false;
                createChildCategoryNew.OnClientClick = string.Empty;
                createChildCategoryNewDiv.Style.Add("background-position", "-232px 0px;");
                createChildCategoryNewSpan.Attributes["class"] = "menuDisabled";
            }
        }

        #region Implicit Declaration For HierarchyItem
        /// <summary>
        /// Serializable shape that GetHierarchyItems sends to the client and RemoveSelectedItems
        /// receives back. Type 1 marks a category; type 2 also carries an ActiveWorkflowId.
        /// RemoveItems treats any type other than 1 as a workflow space. The constructor sets empty
        /// defaults, so a partly filled item deserializes with Guid.Empty and an empty name.
        /// </summary>
        [Serializable]
        public class HierarchyItem
        {

            private Guid id;
            private string name;
            private int type;
            private Guid categoryType;

            private string tooltipDeleteItem;

            public HierarchyItem()
            {
                Id = Guid.Empty;
                Name = "";
                Type =  0;
                CategoryType = Guid.Empty;
            }

            public Guid Id
            {
                get { return id; }
                set { id = value; }
            }

            /// <summary>
            /// Set only for type 2 rows, from the workflow space's active workflow; Guid.Empty
            /// otherwise.
            /// </summary>
            public Guid ActiveWorkflowId { get; set; }
 
            public int Type
            {
                get { return type; }
                set { type = value; }
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public Guid CategoryType
            {
                get { return categoryType; }
                set { categoryType = value; }
            }

            /// <summary>
            /// GetHierarchyItems copies the same delete tooltip text onto every item.
            /// </summary>
            public string TooltipDelete
            {
                get { return tooltipDeleteItem; }
                set { tooltipDeleteItem = value; }
            }
        }
        #endregion

        /// <summary>
        /// Returns true when UpdateCategory completes. Any exception is logged with its full text
        /// and turned into false, so the client only sees success or failure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static bool ChangeCategoryName(string newCategoryName, Guid currentCategoryId)
        {

            IAdministrationService service = WorkflowElementHelper.AdministrationService;

            try
            {
                service.UpdateCategory(currentCategoryId, newCategoryName);
                return true;
            }
            catch (Exception e)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Deletes items in array order and returns true once the loop ends. RemoveItems catches
        /// its own errors and returns false, but that result is not inspected here. A null array,
        /// or a null element, throws inside the try and yields false, and any items before a null
        /// element are already deleted.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static bool RemoveSelectedItems(HierarchyItem[] itemsToDeleteArray, Guid currentCategoryId)
        {
            try
            {
                foreach (HierarchyItem itemToDelete in itemsToDeleteArray)
                {
                    RemoveItems(itemToDelete.Type, itemToDelete.Id, currentCategoryId);
                }

                return true;
            }
            catch (Exception e)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Type 1 deletes the category itself. Every other type removes the workflow space from
        /// currentCategoryId via DeleteWorkflowSpaceFromCategory. It returns a boxed true on
        /// success, or false after logging.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object RemoveItems(int itemType, Guid itemId, Guid currentCategoryId)
        {
            IAdministrationService service = WorkflowElementHelper.AdministrationService;

            if (itemType == 1)
            {
                try
                {
                    service.DeleteCategory(itemId);

                    return true;
                }
                catch (Exception e)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(e);
                }
            }
            else
            {
                try
                {
                    service.DeleteWorkflowSpaceFromCategory(itemId,currentCategoryId);
                
                    return true;
                }
                catch (Exception e)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches one page of the subtree for the engine's current user, filtered by filter and
        /// starting at startIndex. EnableSession is set for this method.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static List<HierarchyItem> GetHierarchyItems(Guid categoryId, Guid categoryTypeId, int startIndex, int pageSize, string filter, string culture)
        {
            IAdministrationService service = WorkflowElementHelper.AdministrationService;
            DataTable DataTable = new DataTable();

            // The LINQ projection is deferred and runs at ToList, which is still inside this using
            // block. That ensures the context built from culture is active when the rows are
            // mapped and RsText.DeleteItemTooltip is read.
            using (GlobalizationContext gc = GlobalizationContext.Create(culture, culture))
            {
                try
                {
                    // DataTable.Load reads the whole page of rows into memory before mapping.
                    DataTable.Load(service.GetCategorySubTree(SelleZo.Sequence.Runtime.WorkflowEngineExtensions.GetCurrentUser(WorkflowElementHelper.Engine).UserId, categoryId, startIndex, pageSize, filter));

                    IEnumerable<HierarchyItem> categories = from item in DataTable.AsEnumerable()
                                                             select new HierarchyItem()
                                                             {
                                                                 // Each row is mapped with an HTML-encoded name. Type
                                                                 // 1 rows get CategoryNodeTypeId as their category
                                                                 // type. Type 2 rows trigger a GetWorkflowSpace
                                                                 // lookup per row to fill ActiveWorkflowId.
                                                                 Name = AntiXss.HtmlEncode(item.Field<string>("fldName")),
                                                                 Type = item.Field<int>("fldType"),
                                                                 Id = item.Field<Guid>("Id"),
                                                                 CategoryType = item.Field<int>("fldType") == 1 ? CategoryNodeTypeId : Guid.Empty,
                                                                 ActiveWorkflowId = item.Field<int>("fldType") == 2 ? WorkflowElementHelper.DefinitionService.GetWorkflowSpace(item.Field<Guid>("Id")).ActiveWorkflow.Id : Guid.Empty,
                                                                 TooltipDelete = RsText.DeleteItemTooltip
                                                             };

                    return categories.ToList();
                }
                catch (Exception e)
                {
                    // Unlike the other web methods, errors are logged and then rethrown, so the
                    // client call fails instead of receiving a value.
                    DiagnosticUtility.Designtime.TraceErrorData(e);
                    throw e;
                }
               
            }
        }
    }
}
