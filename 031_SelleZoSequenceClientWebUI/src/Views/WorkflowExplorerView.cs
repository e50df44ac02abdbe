/*
 * Builds a server control that lays out a workflow explorer as nested tables. The outer table can
 * hold a stage bar row above or below a main row. The main row has an optional side bar and
 * separator cell, then a main container holding an optional top bar (tabs, scroll buttons,
 * external links) and a content cell (toolbar, inline stage bar, content frame). Each area is a
 * region control registered with a RegionManager built from the view model's Application, so
 * DataContext must be set before Init creates the children. CreateChildControls builds the
 * structure. OnPreRender registers the hidden side bar state field, and Render applies styles,
 * images and client script.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Controls;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    /// <summary>
    /// Renders the WorkflowExplorer component.
    /// </summary>
    public class WorkflowExplorerView : System.Web.UI.Control, IWorkflowExplorerUIView
    {
        #region SimpleWorkflowExplorerTable

        /// <summary>
        /// The outer table of the explorer. It writes the owning view's ClientID as its id, because
        /// the view derives from Control and renders no tag of its own.
        /// </summary>
        [SupportsEventValidation]
        private class WorkflowExplorerTable : Table
        {
            #region Constructor

            /// <summary>
            /// The owner is kept so its ID and ClientID are read at render time, after the view's
            /// naming has been settled.
            /// </summary>
            internal WorkflowExplorerTable(WorkflowExplorerView owner)
            {
                this.owner = owner;
            }

            #endregion

            #region Members

            private WorkflowExplorerView owner;

            #endregion

            #region Overridden Methods

            /// <summary>
            /// The base Table attributes are written first. This table is never given an ID of its
            /// own, so the only id attribute comes from the owner, and only when the owner has an
            /// ID.
            /// </summary>
            protected override void AddAttributesToRender(HtmlTextWriter writer)
            {
                base.AddAttributesToRender(writer);
                if (!String.IsNullOrEmpty(owner.ID))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, owner.ClientID);
                }
            }

            #endregion
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Rows are added in call order: an optional top stage bar row, the main row, then an
        /// optional bottom stage bar row.
        /// </summary>
        private Table workflowExplorerTable;
        /// <summary>
        /// Holds the side bar, separator and main container cells in that order. Its cell count
        /// later sets the stage bar column span.
        /// </summary>
        private TableRow workflowExplorerMainRow;

        /// <summary>
        /// Side bar and top bar fields stay null when their section is not created. OnPreRender and
        /// PrepareControlForRendering use those nulls to decide what to style.
        /// </summary>
        private TableCell sideBarCell;
        private TableCell mainContainerCell;

        private Table sideBarContainerTable;
        private TableCell sideBarTitleCell;
        private TableCell sideBarFrameCell;
        private Panel sideBarFrame;

        private TableCell separatorCell;
        private Image separatorImage;

        private Table mainContainerTable;

        private TableRow topBarRow;
        private TableCell topBarCell;
        private Table topBarContainerTable;

        private TableCell firstTopBarContainerCell;
        private Image firstTopBarCellImage;

        private SingleViewRegionControl toolBarRegion;

        private TableCell firstTabScrollButtonCell;
        private TableCell lastTabScrollButtonCell;
        private TableCell tabsContainerCell;
        private TableCell firstTabScrollButtonSeparator;
        private SingleViewRegionControl tabsRegion;

        private TableCell tabsCell;
        private TableCell tabsCornerCell;
        private Image tabsCornerImage;

        private SingleViewRegionControl externalLinksRegion;
        private TableCell topBarLinksCell;

        private TableRow stageBarRow;
        private TableCell stageBarCell;
        /// <summary>
        /// Filled either by CreateStageBarControls (own row) or by CreateContentFrameControls
        /// (inline). At render it gets a class, or is hidden when there are no stages.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl stageBarContainer;
        private SingleViewRegionControl stageBarRegion;

        private TableCell contentCell;
        private PanelRegionControl contentFrame;

        /// <summary>
        /// Created in CreateChildControls from the model's Application. Every region built below is
        /// registered with it.
        /// </summary>
        private IRegionManager regionManager;

        private WorkflowExplorerViewModel model;

        /// <summary>
        /// These fields are configured defaults only. The public getters combine them with IsFrame
        /// and query string values on each read.
        /// </summary>
        private bool isFrame;
        private bool showSideBar;
        private bool showToolBar;
        private bool showStageBar;
        private StageBarLocation stageBarLocation;
        private string sideBarInitialState;
        private bool showTopBar;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowExplorerView"/> class.
        /// </summary>
        public WorkflowExplorerView()
        {
            // The toolbar and stage bar are not set here, so they stay false, and the stage bar
            // location stays at the enum's default value.
            this.isFrame = false;
            this.showSideBar = true;
            this.showTopBar = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// EnsureChildControls is called first because the manager only exists after
        /// CreateChildControls. That in turn needs DataContext to be set.
        /// </summary>
        public IRegionManager RegionManager
        {
            get
            {
                EnsureChildControls();
                return this.regionManager;
            }
        }

        /// <summary>
        /// The setter casts directly, so any object that is not a WorkflowExplorerViewModel throws
        /// InvalidCastException. Null is accepted.
        /// </summary>
        public object DataContext
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = (WorkflowExplorerViewModel)value;
            }
        }

        /// <summary>
        /// Reads straight from the model, so DataContext must be set before this is used.
        /// </summary>
        public string Title
        {
            get { return this.model.Title; }
        }

        public bool IsFrame
        {
            get
            {
                return this.isFrame;
            }
            set
            {
                this.isFrame = value;
            }
        }

        /// <summary>
        /// Resolution order is: frame mode forces false, then a readable _weShowSideBar value, then
        /// ShowTree=none (case-insensitive) forces false, then the configured field. For example,
        /// ?ShowTree=NONE gives false, and so does a frame view regardless of query string.
        /// </summary>
        public bool ShowSideBar
        {
            get
            {
                if (this.IsFrame)
                {
                    return false;
                }
                else
                {
                    bool result;
                    if (Context.Request.QueryString.TryGetBoolean("_weShowSideBar", true, out result))
                    {
                        return result;
                    }
                    else
                    {
                        if ((Context.Request.QueryString["ShowTree"] != null)
                            && (String.Compare(Context.Request.QueryString["ShowTree"], "none", true) == 0))
                        {
                            return false;
                        }
                        else
                        {
                            return this.showSideBar;
                        }
                    }
                }
            }
            set
            {
                this.showSideBar = value;
            }
        }

        /// <summary>
        /// Frame mode forces false. Otherwise a readable _weShowToolBar query value wins over the
        /// configured field.
        /// </summary>
        public bool ShowToolBar
        {
            get
            {
                if (this.IsFrame)
                {
                    return false;
                }
                else
                {
                    bool result;
                    if (Context.Request.QueryString.TryGetBoolean("_weShowToolBar", true, out result))
                    {
                        return result;
                    }
                    else
                    {
                        return this.showToolBar;
                    }
                }
            }
            set
            {
                this.showToolBar = value;
            }
        }

        /// <summary>
        /// Frame mode forces false. Otherwise a readable _weShowStageBar query value wins over the
        /// configured field.
        /// </summary>
        public bool ShowStageBar
        {
            get
            {
                if (this.IsFrame)
                {
                    return false;
                }
                else
                {
                    bool result;
                    if (Context.Request.QueryString.TryGetBoolean("_weShowStageBar", true, out result))
                    {
                        return result;
                    }
                    else
                    {
                        return this.showStageBar;
                    }
                }
            }
            set
            {
                this.showStageBar = value;
            }
        }

        /// <summary>
        /// Enum.IsDefined with a string matches enum names exactly and case-sensitively. So
        /// ?_weStageBarLocation=Top is used, while "top" or a numeric string falls back to the
        /// configured field.
        /// </summary>
        public StageBarLocation StageBarLocation
        {
            get
            {
                string tmp = Context.Request.QueryString["_weStageBarLocation"];
                if ((!String.IsNullOrEmpty(tmp)) &&
                    (Enum.IsDefined(typeof(StageBarLocation), tmp)))
                {
                    return (StageBarLocation)Enum.Parse(typeof(StageBarLocation), tmp);
                }
                return this.stageBarLocation;
            }
            set
            {
                this.stageBarLocation = value;
            }
        }

        /// <summary>
        /// Always reports false and ignores assignments, so no header is ever requested.
        /// </summary>
        public bool ShowHeader
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// _weSideBarState takes precedence, and ShowTree is read only when that key is absent.
        /// Only "expanded" or "collapsed" (any case) are accepted and returned in lower case.
        /// Anything else, such as ShowTree=none, falls back to the field. If _weSideBarState holds
        /// an invalid value, ShowTree is not consulted.
        /// </summary>
        public string SideBarInitialState
        {
            get
            {
                string tmp = Context.Request.QueryString["_weSideBarState"];
                if (tmp == null)
                {
                    tmp = Context.Request.QueryString["ShowTree"];
                }
                if (tmp != null)
                {
                    if (string.Compare(tmp, "expanded", true) == 0)
                    {
                        return "expanded";
                    }
                    if (string.Compare(tmp, "collapsed", true) == 0)
                    {
                        return "collapsed";
                    }
                }
                return this.sideBarInitialState;
            }
            set
            {
                this.sideBarInitialState = value;
            }
        }

        /// <summary>
        /// Frame mode forces false, then a readable _weShowTopBar value, then ShowTabs=no
        /// (case-insensitive) forces false. String.Compare treats a missing ShowTabs key as not
        /// equal, so absence keeps the configured field.
        /// </summary>
        public bool ShowTopBar
        {
            get
            {
                if (this.IsFrame)
                {
                    return false;
                }
                else
                {
                    bool result;
                    if (Context.Request.QueryString.TryGetBoolean("_weShowTopBar", true, out result))
                    {
                        return result;
                    }
                    else
                    {
                        if (String.Compare(Context.Request.QueryString["ShowTabs"], "no", true) == 0)
                        {
                            return false;
                        }
                        else
                        {
                            return this.showTopBar;
                        }
                    }
                }
            }
            set
            {
                this.showTopBar = value;
            }
        }

        /// <summary>
        /// The theme-relative folder is prefixed to every image file name used in
        /// PrepareControlForRendering.
        /// </summary>
        protected string ImagesLocaltion
        {
            get
            {
                return Utils.PathUtil.ThemePath + "WorkflowExplorer/Images/";
            }
        }

        int WorkflowInstanceId
        {
            get
            {
                return ViewState.Get<int>("WorkflowInstanceId");
            }
            set
            {
                ViewState.Set<int>("WorkflowInstanceId", value);
            }
        }

        bool IsInitialized
        {
            get
            {
                return ViewState.Get<bool>("IsInitialized");
            }
            set
            {
                ViewState.Set<bool>("IsInitialized", value);
            }
        }

        /// <summary>
        /// Read from the current globalization info on every access. It decides the dir attributes,
        /// image choices and scroll directions.
        /// </summary>
        bool IsRightToLeft
        {
            get
            {
                return GlobalizationInfo.Current.IsRightToLeft;
            }
        }

        /// <summary>
        /// Used as both the name and the id of the hidden field that RegisterHiddenField writes.
        /// The separator's onclick script finds it with getElementById.
        /// </summary>
        string SideBarStateControlId
        {
            get
            {
                return this.ClientID + "$sbstate";
            }
        }

        /// <summary>
        /// A posted hidden field value wins: "1" means hidden and any other posted value means
        /// shown. Without a post, the side bar is hidden unless SideBarInitialState is "expanded".
        /// With no query string and no configured state, Compare(null, "expanded") is non-zero, so
        /// it starts hidden.
        /// </summary>
        bool HideSideBar
        {
            get
            {
                string tmp = Context.Request.Form[SideBarStateControlId];
                if (tmp != null)
                {
                    return tmp == "1";
                }
                return String.Compare(SideBarInitialState, "expanded", true) != 0;
            }
        }

        #endregion

        #region Methods

        #region Overridden Web Control Methods
        /// <summary>
        /// Children are built during Init so the regions exist before view state and postback data
        /// are processed. This is why DataContext must be assigned before Init.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        /// <summary>
        /// The region manager must exist before building the hierarchy, because each Create method
        /// registers regions with it. Clearing first prevents duplicate children if the hierarchy
        /// is rebuilt.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.regionManager = new RegionManager(this.model.Application);

            this.Controls.Clear();
            this.CreateControlHierarchy();
        }

        /// <summary>
        /// CreateStageBarControls appends its row to the outer table itself, so calling it before
        /// the main row makes it the first row, and calling it afterwards makes it the last.
        /// Visibility flags and the location are read here, during Init, from the current request.
        /// </summary>
        protected virtual void CreateControlHierarchy()
        {
            this.workflowExplorerTable = new WorkflowExplorerTable(this);
            this.Controls.Add(workflowExplorerTable);
            if ((ShowStageBar) && (this.StageBarLocation == StageBarLocation.Top))
            {
                CreateStageBarControls();
            }
            workflowExplorerMainRow = new TableRow();
            workflowExplorerTable.Rows.Add(workflowExplorerMainRow);

            if (ShowSideBar)
            {
                CreateSideBarControls();
                CreateSeparatorControls();
            }
            CreateMainContainerControls();
            if ((ShowStageBar) && (this.StageBarLocation == StageBarLocation.Bottom))
            {
                CreateStageBarControls();
            }
        }

        /// <summary>
        /// The hidden state field is registered only when a side bar was built, and its initial
        /// value mirrors HideSideBar. The top bar row is shown only in WorkflowInstance display
        /// mode, which PrepareControlForRendering later checks.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            WorkflowExplorerViewModel model = this.DataContext as WorkflowExplorerViewModel;
            if (model != null)
            {
                if (this.sideBarCell != null)
                {
                    Page.ClientScript.RegisterHiddenField(SideBarStateControlId, HideSideBar
                                                                                     ? "1"
                                                                                     : "0");
                    this.sideBarTitleCell.Text = model.Title;
                }

                if (this.topBarRow != null)
                {
                    this.topBarRow.Visible = model.DisplayMode == WorkflowExplorerDisplayMode.WorkflowInstance;
                }
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Styling runs after PreRender, so it sees the final control tree and the top bar
        /// visibility already decided.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            PrepareControlForRendering();

            base.Render(writer);
        }

        /// <summary>
        /// Applies CSS classes, inline styles, image URLs and client script to controls built in
        /// CreateControlHierarchy. Each section is touched only if its field is non-null.
        /// </summary>
        protected virtual void PrepareControlForRendering()
        {
            // Apply style to the inner controls.

            if (IsRightToLeft)
            {
                this.workflowExplorerTable.Attributes.Add("dir", "rtl");
            }

            string roundCorners;

            // Non-null whenever a stage bar was built at any location. If the Application offers
            // no stage bar model, or that model has no stages, the container is hidden.
            if (this.stageBarContainer != null)
            {
                WorkflowStageBarViewModel stageBar = this.model.Application.GetService<WorkflowStageBarViewModel>();
                if ((stageBar != null) && (stageBar.HasStages))
                {
                    // The span is set only for top and bottom rows, because the inline case has no
                    // stage bar cell. With a side bar the main row has three cells, so the span is
                    // 3. Without one it has a single cell and no span is set.
                    if ((this.workflowExplorerMainRow.Cells.Count > 1) && (this.stageBarCell != null))
                    {
                        this.stageBarCell.ColumnSpan = this.workflowExplorerMainRow.Cells.Count;
                    }

                    // The container always gets the base class plus one location class, for
                    // example "weStageBarCell weStageBarCellTop".
                    string stageBarCellClass = string.Empty;

                    if (this.StageBarLocation == StageBarLocation.Bottom)
                    {
                        stageBarCellClass = "weStageBarCellBottom";
                    }
                    if (this.StageBarLocation == StageBarLocation.Top)
                    {
                        stageBarCellClass = "weStageBarCellTop";
                    }

                    if (this.StageBarLocation == StageBarLocation.Inline)
                    {
                        stageBarCellClass = "weStageBarCellInline";
                    }

                    stageBarContainer.Attributes.Add("class", "weStageBarCell " + stageBarCellClass);
                }
                else
                {
                    stageBarContainer.Visible = false;
                }
            }

            // Container Style.
            workflowExplorerTable.CellPadding = 0;
            workflowExplorerTable.CellSpacing = 0;
            workflowExplorerTable.CssClass = "we";
            workflowExplorerTable.Style.Add("overflow", "hidden");

            if (sideBarCell != null)
            {
                sideBarCell.CssClass = "weSideBarCell";

                sideBarContainerTable.CssClass = "weSideBarContainer";
                sideBarContainerTable.CellPadding = 0;
                sideBarContainerTable.CellSpacing = 0;

                sideBarTitleCell.CssClass = "weSideBarTitle";
                if (IsRightToLeft)
                {
                    sideBarTitleCell.Attributes.Add("dir", "rtl");
                }

                sideBarFrame.CssClass = "weSideBarFrame";
                sideBarFrameCell.Style.Add(HtmlTextWriterStyle.VerticalAlign, "top");

                // Separator.
                separatorCell.CssClass = "weSeparatorCell";

                // The LTR URL is shown while the side bar is expanded and the RTL URL while it is
                // collapsed. The two gif files swap for right-to-left pages. On an LTR page an
                // expanded side bar shows collapse_left.gif and a collapsed one shows
                // collapse_right.gif, and the reverse applies on an RTL page.
                string separatorImageUrl = null, separatorImageUrlLTR = null, separatorImageUrlRTL = null;
                separatorImage.GenerateEmptyAlternateText = true;
                if (IsRightToLeft)
                {
                    separatorImageUrlLTR = Page.ResolveClientUrl(ImagesLocaltion + "collapse_right.gif");
                    separatorImageUrlRTL = Page.ResolveClientUrl(ImagesLocaltion + "collapse_left.gif");
                }
                else
                {
                    separatorImageUrlRTL = Page.ResolveClientUrl(ImagesLocaltion + "collapse_right.gif");
                    separatorImageUrlLTR = Page.ResolveClientUrl(ImagesLocaltion + "collapse_left.gif");
                }

                // The cell is hidden on the server so the first paint matches the hidden field
                // value registered in OnPreRender.
                if (HideSideBar)
                {
                    separatorImageUrl = separatorImageUrlRTL;
                    sideBarCell.Style.Add("display", "none");
                }
                else
                {
                    separatorImageUrl = separatorImageUrlLTR;
                }

                separatorCell.Style.Add("cursor", "pointer");
                separatorImage.ImageUrl = separatorImageUrl;

                // Clicking toggles the hidden field between '1' and '0', shows or hides the side
                // bar cell found by its ClientID, and swaps the arrow image. It then calls
                // weFixSize and weFixTabsSize only if the page defines them. The field value is
                // posted back, so HideSideBar keeps the choice on the next request.
                separatorImage.Attributes.Add("onclick",
                    "var state=document.getElementById('" + this.SideBarStateControlId + "'); " +
                    "var grid=document.getElementById('" + this.sideBarCell.ClientID + "') ; " +
                    "if(state.value=='1') { state.value='0'; grid.style.display=''; this.src='" + separatorImageUrlLTR + "'; } " +
                    "else { state.value='1'; grid.style.display='none'; this.src='" + separatorImageUrlRTL + "'; } " +
                    "if (typeof(weFixSize)=='function') { weFixSize(); } " +
                    "if (typeof(weFixTabsSize)=='function') { weFixTabsSize(); }"
                    );
            }

            mainContainerCell.CssClass = "weMainContainerCell";

            mainContainerTable.CssClass = "weMainContainer";
            mainContainerTable.CellPadding = 0;
            mainContainerTable.CellSpacing = 0;

            // Visible was set in OnPreRender from the display mode, so a hidden top bar is left
            // unstyled.
            if ((this.topBarRow != null) && (this.topBarRow.Visible))
            {
                topBarCell.CssClass = "weTopBarCell";

                topBarContainerTable.CssClass = "weTopBarContainer";

                firstTopBarContainerCell.Style.Add(HtmlTextWriterStyle.Width, "1px");
                firstTopBarContainerCell.CssClass = "weTabsFirstCell";
                firstTopBarCellImage.GenerateEmptyAlternateText = true;
                firstTopBarCellImage.ImageUrl = ImagesLocaltion + "topbar_first_cell.gif";

                tabsCell.CssClass = "weTabsCell";

                tabsCornerCell.CssClass = "weTabsCornerCell";
                tabsCornerImage.GenerateEmptyAlternateText = true;
                if (IsRightToLeft)
                {
                    tabsCornerImage.ImageUrl = ImagesLocaltion + "topbar_corner_rtl.gif";
                    topBarLinksCell.CssClass = "weTopBarLinksCellRtl";
                }
                else
                {
                    tabsCornerImage.ImageUrl = ImagesLocaltion + "topbar_corner_ltr.gif";
                    topBarLinksCell.CssClass = "weTopBarLinksCell";
                }

                // With nothing inside the external links region, an extra hidden class is appended
                // to the links cell class.
                if (externalLinksRegion.Controls.Count == 0)
                {
                    topBarLinksCell.CssClass += " weTopBarLinksCellHidden";
                }

                // Both scroll buttons and the wave separator start with display:none. Nothing in
                // this method shows them again.
                firstTabScrollButtonCell.CssClass = "weTabScrollButtonCell";
                firstTabScrollButtonCell.Style.Add("display", "none");
                // Controls[0] is the placeholder Image that CreateTopBarControls put into this
                // cell, and the cast depends on that.
                Image firstTabScrollImage = (Image)firstTabScrollButtonCell.Controls[0];
                // Hover handlers are attached only when the tabs region has a child, whose
                // ClientID is passed to the scroll function. In LTR this button calls
                // weTabsScrollRight, and in RTL it calls weTabsScrollLeft.
                if (tabsRegion.Controls.Count > 0)
                {
                    firstTabScrollImage.Attributes.Add("onmouseover", String.Format("weTabsScroll{0}('{1}');", IsRightToLeft ? "Left" : "Right", tabsRegion.Controls[0].ClientID));
                    firstTabScrollImage.Attributes.Add("onmouseout", "weTabsScrollStop()");
                }
                firstTabScrollImage.GenerateEmptyAlternateText = true;
                if (IsRightToLeft)
                {
                    firstTabScrollImage.ImageUrl = ImagesLocaltion + "tab_scroll_right.gif";
                }
                else
                {
                    firstTabScrollImage.ImageUrl = ImagesLocaltion + "tab_scroll_left.gif";
                }

                firstTabScrollButtonSeparator.CssClass = "weTabScrollSeparator";
                firstTabScrollButtonSeparator.Style.Add("display", "none");
                // The same variable is reused for the separator cell's placeholder image.
                firstTabScrollImage = (Image)firstTabScrollButtonSeparator.Controls[0];
                firstTabScrollImage.GenerateEmptyAlternateText = true;
                firstTabScrollImage.ImageUrl = ImagesLocaltion + "wave_div.gif";

                tabsContainerCell.CssClass = "weTabsContainerCell";

                lastTabScrollButtonCell.CssClass = "weTabScrollButtonCell";
                lastTabScrollButtonCell.Style.Add("display", "none");
                Image lastTabScrollImage = (Image)lastTabScrollButtonCell.Controls[0];
                lastTabScrollImage.GenerateEmptyAlternateText = true;
                if (IsRightToLeft)
                {
                    lastTabScrollImage.ImageUrl = ImagesLocaltion + "tab_scroll_left.gif";
                }
                else
                {
                    lastTabScrollImage.ImageUrl = ImagesLocaltion + "tab_scroll_right.gif";
                }
                // This button scrolls the opposite way to the first one: Left in LTR and Right in
                // RTL.
                if (tabsRegion.Controls.Count > 0)
                {
                    lastTabScrollImage.Attributes.Add("onmouseover", String.Format("weTabsScroll{0}('{1}');", IsRightToLeft ? "Right" : "Left", tabsRegion.Controls[0].ClientID));
                    lastTabScrollImage.Attributes.Add("onmouseout", "weTabsScrollStop();");
                }
            }

            // Content frame properties.
            roundCorners = "weContentCell";
            // Classes accumulate. For example, a right-to-left frame view gets "weContentCell
            // weContentCellRtl weContentCellSimple".
            if (IsRightToLeft)
            {
                roundCorners += " weContentCellRtl";
            }

            if (IsFrame)
                roundCorners += " weContentCellSimple";

            contentCell.CssClass = roundCorners;

            contentFrame.CssClass = "weContentFrame";
        }

        #endregion

        #region Child Controls

        /// <summary>
        /// Builds a stage bar row with one cell and appends it to the outer table immediately. The
        /// caller's timing therefore fixes whether it ends up above or below the main row.
        /// </summary>
        private void CreateStageBarControls()
        {
            stageBarRow = new TableRow();

            stageBarCell = new TableCell();
            stageBarRow.Cells.Add(stageBarCell);

            stageBarContainer = new System.Web.UI.HtmlControls.HtmlGenericControl();

            stageBarRegion = new SingleViewRegionControl("WorkflowStageBar", "wsp");
            this.regionManager.AddWithView<IWorkflowStageBarUIView>(stageBarRegion, "StageBarView");
            stageBarContainer.Controls.Add(stageBarRegion);
            stageBarCell.Controls.Add(stageBarContainer);

            workflowExplorerTable.Rows.Add(stageBarRow);
        }

        /// <summary>
        /// The cell ID "sb" gives the side bar a stable ClientID for the separator's toggle script.
        /// Inside is a two-row table, with the title cell first and the frame panel second.
        /// </summary>
        private void CreateSideBarControls()
        {
            //Side Bar.
            sideBarCell = new TableCell();
            sideBarCell.ID = "sb";
            workflowExplorerMainRow.Cells.Add(sideBarCell);

            sideBarContainerTable = new Table();
            sideBarCell.Controls.Add(sideBarContainerTable);

            // Side Bar Title.
            TableRow row = new TableRow();
            sideBarContainerTable.Rows.Add(row);

            sideBarTitleCell = new TableCell();
            sideBarTitleCell.ID = "Title";
            row.Cells.Add(sideBarTitleCell);

            // Side Bar Frame.
            row = new TableRow();
            sideBarContainerTable.Rows.Add(row);

            sideBarFrameCell = new TableCell();
            row.Cells.Add(sideBarFrameCell);

            sideBarFrame = new Panel();
            sideBarFrame.ID = "SideBarFrame";
            sideBarFrameCell.Controls.Add(sideBarFrame);

            // The three regions are added to the frame in this order (activity properties,
            // workflow properties, tree), which is also their render order.
            SingleViewRegionControl activityPropertiesRegion = new SingleViewRegionControl("ActivityProperties", "ap");
            this.regionManager.AddWithView<IActivityPropertiesUIView>(activityPropertiesRegion, "ActivityPropertiesView");

            SingleViewRegionControl workflowPropertiesRegion = new SingleViewRegionControl("WorkflowProperties", "wp");
            this.regionManager.AddWithView<IWorkflowPropertiesUIView>(workflowPropertiesRegion, "WorkflowPropertiesView");

            SingleViewRegionControl workflowTreeRegion = new SingleViewRegionControl("WorkflowTree", "wft");
            this.regionManager.AddWithView<IWorkflowTreeUIView>(workflowTreeRegion, "WorkflowTreeView");

            sideBarFrame.Controls.Add(activityPropertiesRegion);
            sideBarFrame.Controls.Add(workflowPropertiesRegion);
            sideBarFrame.Controls.Add(workflowTreeRegion);

        }

        /// <summary>
        /// The separator sits between the side bar and the main container, and its image becomes
        /// the collapse toggle.
        /// </summary>
        private void CreateSeparatorControls()
        {
            // Separator.
            separatorCell = new TableCell();
            workflowExplorerMainRow.Cells.Add(separatorCell);

            separatorImage = new Image();
            separatorCell.Controls.Add(separatorImage);
        }

        /// <summary>
        /// The top bar is created before the content frame, so when present it becomes the first
        /// row of the main container.
        /// </summary>
        private void CreateMainContainerControls()
        {
            //Main Container.
            mainContainerCell = new TableCell();
            workflowExplorerMainRow.Cells.Add(mainContainerCell);

            mainContainerTable = new SimpleContainerTable();
            mainContainerCell.Controls.Add(mainContainerTable);

            if (this.ShowTopBar)
            {
                CreateTopBarControls();
            }

            CreateContentFrameControls();
        }

        /// <summary>
        /// The top bar row holds a first image cell, then a tabs cell, then a corner cell, then a
        /// links cell. The tabs cell nests a table of: first scroll button, wave separator, tabs
        /// region, last scroll button. Empty Image controls are added so PrepareControlForRendering
        /// can fetch them through Controls[0].
        /// </summary>
        private void CreateTopBarControls()
        {
            // Top Bar.
            topBarRow = new TableRow();
            mainContainerTable.Rows.Add(topBarRow);

            topBarCell = new TableCell();
            topBarCell.ID = "WorkflowExplorerTopBar";
            topBarRow.Cells.Add(topBarCell);

            topBarContainerTable = new SimpleContainerTable();
            topBarCell.Controls.Add(topBarContainerTable);
            TableRow row = new TableRow();
            topBarContainerTable.Rows.Add(row);

            firstTopBarContainerCell = new TableCell();
            row.Cells.Add(firstTopBarContainerCell);

            firstTopBarCellImage = new Image();
            firstTopBarContainerCell.Controls.Add(firstTopBarCellImage);


            tabsCell = new TableCell();
            row.Cells.Add(tabsCell);
            Table tabsContainerTable = new SimpleContainerTable();
            tabsCell.Controls.Add(tabsContainerTable);
            TableRow tabsContainerRow = new TableRow();
            tabsContainerTable.Rows.Add(tabsContainerRow);
            firstTabScrollButtonCell = new TableCell();
            tabsContainerRow.Cells.Add(firstTabScrollButtonCell);
            firstTabScrollButtonCell.Controls.Add(new Image());
            firstTabScrollButtonSeparator = new TableCell();
            tabsContainerRow.Cells.Add(firstTabScrollButtonSeparator);
            firstTabScrollButtonSeparator.Controls.Add(new Image());
            tabsContainerCell = new TableCell();
            tabsContainerRow.Cells.Add(tabsContainerCell);

            tabsRegion = new SingleViewRegionControl("Tabs", "Tabs");
            this.regionManager.AddWithView<ITabsUIView>(tabsRegion, "TabsView");
            tabsContainerCell.Controls.Add(tabsRegion);
            lastTabScrollButtonCell = new TableCell();
            tabsContainerRow.Cells.Add(lastTabScrollButtonCell);
            lastTabScrollButtonCell.Controls.Add(new Image());

            tabsCornerCell = new TableCell();
            row.Cells.Add(tabsCornerCell);
            tabsCornerImage = new Image();
            tabsCornerCell.Controls.Add(tabsCornerImage);

            topBarLinksCell = new TableCell();
            row.Cells.Add(topBarLinksCell);

            // Constructed with one argument, unlike the other regions here.
            this.externalLinksRegion = new SingleViewRegionControl("ExternalLinks");

            this.regionManager.AddWithView<IExternalLinksUIView>(externalLinksRegion, "ExternalLinksView");
            topBarLinksCell.Controls.Add(externalLinksRegion);
        }

        /// <summary>
        /// The content cell stacks the optional toolbar, the optional inline stage bar, then the
        /// content frame, in that order.
        /// </summary>
        private void CreateContentFrameControls()
        {
            //Content Frame.
            TableRow row = new TableRow();
            mainContainerTable.Rows.Add(row);
            contentCell = new TableCell();
            row.Cells.Add(contentCell);

            if (this.ShowToolBar)
            {
                this.toolBarRegion = new SingleViewRegionControl("ToolBar", "ToolBar");
                this.regionManager.AddWithView<IToolBarUIView>(toolBarRegion, "ToolBarView");
                contentCell.Controls.Add(this.toolBarRegion);
            }

            // The inline stage bar reuses the same region and container fields as the row variant
            // but leaves stageBarCell null, so no column span is applied at render.
            if ((this.ShowStageBar) && (this.StageBarLocation == StageBarLocation.Inline))
            {
                stageBarRegion = new SingleViewRegionControl("WorkflowStageBar", "wsp");
                this.regionManager.AddWithView<IWorkflowStageBarUIView>(stageBarRegion, "StageBarView");
                stageBarContainer = new System.Web.UI.HtmlControls.HtmlGenericControl();
                stageBarContainer.Controls.Add(stageBarRegion);
                contentCell.Controls.Add(stageBarContainer);
            }

            // The content frame is registered with Add rather than AddWithView and is given the
            // model's Application directly.
            this.contentFrame = new PanelRegionControl("Content", "ef", model.Application);
            this.contentFrame.ID = "ContentFrame";
            this.regionManager.Add(this.contentFrame);
            contentCell.Controls.Add(this.contentFrame);
        }
        #endregion
        #endregion
    }
}
