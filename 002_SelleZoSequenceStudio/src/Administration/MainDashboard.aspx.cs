/*
 * Builds the administration dashboard as a list of tile categories, each holding clickable tasks,
 * and chooses which tiles and tasks appear from the current user's roles. The list is built once,
 * kept in ViewState, and reused on postbacks. OnPreRender binds it to the outer repeater on every
 * request. The outer item handler styles each tile and binds its task repeater, and the task
 * handler turns each Task into client-side link behaviour: an onTaskClick call, a new window on
 * the online help site, or an inert text row. One tile lists installation facts, and the
 * organization tile also shows Active Directory sync status and starts a client polling timer.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web.Script.Serialization;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ApplicationManager;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.Controls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime.Security;

namespace SelleZo.Sequence.Studio.Administration
{
    /// <summary>
    /// Code-behind for the dashboard page; the protected control fields are assigned by ASP.NET
    /// from the matching server control IDs in the markup.
    /// </summary>
    public class MainDashboard : AdministrationPage
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl HtmlTag;
        protected HtmlHead Head1;
        protected HtmlForm form1;
        /// <summary>
        /// Outer repeater with one item per Category; its items are filled by
        /// OnCommonTasksListItemDataBound.
        /// </summary>
        protected Repeater commonTasksList;

        /// <summary>
        /// Must be serializable because the whole category list is stored in ViewState, which
        /// serializes it into the page between requests.
        /// </summary>
        [Serializable]
        private class Category
        {
            /// <summary>
            /// Every tile starts 2 wide and 6 high, and no caller changes X or Y, so every tile
            /// renders with classes sqdb-tile-2x and sqdb-tile-6y. Tasks starts as an empty list;
            /// the object initializers below replace it.
            /// </summary>
            public Category(string text)
            {
                this.Text = text;
                this.Y = 6;
                this.X = 2;
                this.tasks = new List<Task>();
            }

            public string Tooltip { get; set; }

            public string Text { get; set; }

            public string ImageUrl { get; set; }

            public string CssClass { get; set; }

            public int Y { get; set; }

            public int X { get; set; }

            private IList<Task> tasks;

            public IList<Task> Tasks
            {
                get { return tasks; }
                set { tasks = value; }
            }
        }

        /// <summary>
        /// Serializable for the same ViewState reason as Category; Value is the action key sent to
        /// the client, and an empty Value marks a plain information row.
        /// </summary>
        [Serializable]
        private class Task
        {
            public Task(string text, string value, string tooltip, bool visible)
            {
                this.Text = text;
                this.Value = value;
                this.Visible = visible;
                this.Tooltip = tooltip;
            }

            /// <summary>
            /// Shortcut for a visible task with an empty tooltip.
            /// </summary>
            public Task(string text, string value) : this(text, value, string.Empty, true)
            {
            }

            public string Text { get; set; }

            public string Value { get; set; }

            public string Tooltip { get; set; }

            /// <summary>
            /// A false value hides the whole repeater item rather than disabling the link.
            /// </summary>
            public bool Visible { get; set; }
        }

        /// <summary>
        /// Read once per application domain from the MembersSite app setting; if the setting is
        /// absent, the null concatenates as an empty string and the path starts at
        /// "/Online%20Help/pages/".
        /// </summary>
        private static string onlineHelpPath = ConfigurationManager.AppSettings["MembersSite"] + "/Online%20Help/pages/";


        /// <summary>
        /// App-relative path; the "~" is resolved by the Image control when it renders.
        /// </summary>
        private static string imagesPath = "~/Administration/Resources/Dashboard/Images/";

        #region Properties

        /// <summary>
        /// Builds the list on first access, then always returns the copy held in ViewState.
        /// </summary>
        private List<Category> Categories
        {
            get
            {
                this.EnsureCategories();

                return this.ViewState.Get<List<Category>>("Categories");
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Builds the list only when ViewState holds no "Categories" entry, so role checks and
        /// installation details are computed on the first request and reused unchanged on
        /// postbacks. Tiles are added in a fixed order, which sets their order on screen. For
        /// example, a user who is neither administrator, developer nor group manager gets three
        /// tiles: Getting Started, videos and installation details.
        /// </summary>
        protected virtual void EnsureCategories()
        {
            if (ViewState["Categories"] == null)
            {

                var categories = new List<Category>();
                if (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper)
                {
                    // The Value strings of these tasks are passed to the client function
                    // onTaskClick by onTaskListItemDataBound.
                    Category activeCategory = new Category(RsText.ManageApplications)
                    {
                        ImageUrl = imagesPath + "manage.png",
                        CssClass = "manageApplicationCategory",
                        Tooltip = RsText.ManageApplicationCategoryTooltip,
                        Tasks = new List<Task>
                                                {
                                                    (new Task(RsText.CreateNewWorkflow,"CreateNewWorkflow",RsText.CreateNewWorkflow, true)),  
                                                    (new Task(RsText.ImportNewWorkflow,"ImportNewWorkflow",RsText.ImportNewWorkflowTaskTooltip, true)),
                                            },
                    };

                    categories.Add(activeCategory);
                }

                Category gettingStartedCategory = new Category(RsText.GettingStarted)
                {
                    ImageUrl = imagesPath + "started.png",
                    CssClass = "gettingStartedCategory",
                    Tooltip = RsText.GettingStartedCategoryTooltip,
                    Tasks = new List<Task>
                                                {
                                                    new Task(RsText.GettingStartedTutorial,"gettingStartedTutorial",RsText.GettingStartedTutorialTaskTooltip,true),
                                                    new Task(RsText.BuildingAWorkflow,"buildingAWorkflow",RsText.BuildingAWorkflowTaskTooltip,true),
                                                    new Task(RsText.HumanActivities,"humanActivities",RsText.HumanActivitiesTaskTooltip,true),
                                                    new Task(RsText.DefiningFormControls,"definingFormControls",RsText.DefiningFormControlsTaskTooltip,true)
                                        
                                            },
                };
                // Added for every user, whatever their role.
                categories.Add(gettingStartedCategory);



                if (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper)
                {

                    Category monitoringCategory = new Category(RsText.ControlAndMonitor)
                    {
                        ImageUrl = imagesPath + "monitoring.png",
                        CssClass = "monitorCategory",
                        Tooltip = RsText.ControlAndMonitor,
                        Tasks = new List<Task>
                                                {
                                                }
                    };

                    // Only administrators get the running-process task, so its Visible argument is
                    // true whenever it is added.
                    if (CurrentUser.IsAdministrator)
                    {
                            monitoringCategory.Tasks.Add(
                                                            new Task(
                                                                RsText.HandleRunningProcesses,
                                                                "ViewErrorHandling",
                                                                RsText.HandleRunningProcessesTaskTooltip,
                                                                CurrentUser.IsAdministrator));
                    }

                    // Inside this branch the user is an administrator or a developer, so the
                    // Visible argument is always true here.
                    monitoringCategory.Tasks.Add(
                                                            new Task(
                                                                RsText.OpenDebugger, "OpenDebugger",
                                                                RsText.OpenDebuggerTooltip,
                                                                CurrentUser.IsAdministrator ||
                                                                CurrentUser.IsDeveloper));

                    categories.Add(monitoringCategory);
                }

                // Group managers who are not administrators also get this tile, but the AD wizard
                // task is created with Visible false for them and its item is hidden when bound.
                if (CurrentUser.IsAdministrator ||
                    Engine.GetService<IObsService2>().IsUserGroupManager(CurrentUser.UserId))
                {


                    Category organizationCategory = new Category(RsText.ManageOrganizationStructure)
                    {
                        ImageUrl = imagesPath + "organization.png",
                        CssClass = "manageOrgnizationCategory",
                        Tooltip = RsText.ManageOrganizationStructureCategoryTooltip,
                        Tasks = new List<Task>
                                                {
                                                    new Task(RsText.OpenADWizard, "OpenADWizard", RsText.OpenADWizardTaskTooltip, CurrentUser.IsAdministrator),
                                                    new Task(RsText.EditOrganization, "EditOrganization", RsText.EditOrganizationTaskTooltip, true),
                                                    new Task(RsText.ManageCalendars, "ManageCalendar", RsText.ManageCalendarsTaskTooltip, true),
                                                }
                    };

                    categories.Add(organizationCategory);
                }

                // These task keys are all in the help list of onTaskListItemDataBound, so each
                // opens an online help page rather than calling onTaskClick.
                Category orientationVideoCategory = new Category(RsText.SequenceVideos)
                {
                    ImageUrl = imagesPath + "administration.png",
                    Tooltip = RsText.SequenceVideosTooltip,
                    CssClass = "watchVideoCategory",
                    Tasks = new List<Task>
                                                {
                                                    new Task(RsText.CreatingBPMApplicationsQuickly,"creatingBPMApplicationsQuickly",RsText.CreatingBPMApplicationsQuicklyTaskTooltip,true),
                                                    new Task(RsText.BuildingAndChangingBPMApplications,"buildingAndChangingBPMApplications",RsText.BuildingAndChangingBPMApplicationsTaskTooltip,true),
                                                    new Task(RsText.CreatingAnalyticsDashboards,"creatingAnalyticsDashboards",RsText.CreatingAnalyticsDashboardsTaskTooltip,true),
                                                    new Task(RsText.AdministrationIntroVideo,"administrationIntroVideo",RsText.AdministrationIntroVideoTaskTooltip,true)
                                                }
                };
                categories.Add(orientationVideoCategory);

                
                // Every task in this tile has an empty Value, so each renders as non-clickable
                // text.
                Category installationDetailsCategory = new Category(RsText.InstallationDetails)
                {
                    ImageUrl = imagesPath + "installation.png",
                    CssClass = "installationDetailsCategory",
                    Tooltip = RsText.InstallationDetailsCategoryTooltip,
                    Tasks = GetInstallationDetails()
                };
                categories.Add(installationDetailsCategory);

                // From here on the list travels in the page's ViewState on each round trip instead
                // of being rebuilt.
                this.ViewState.Set("Categories", categories);
            }
        }

        /// <summary>
        /// Binds on every request, postbacks included, because repeater items are recreated from
        /// data rather than kept. The base call runs first so that other PreRender work is done
        /// before binding.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.commonTasksList.DataSource = this.Categories;
            this.commonTasksList.DataBind();

            // Sets the page's text direction from the user's left-to-right preference.
            HtmlTag.Style.Add("direction", CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl");
        }

        /// <summary>
        /// Items with no Category as DataItem, such as header or separator items, are skipped.
        /// </summary>
        protected void OnCommonTasksListItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Category category = e.Item.DataItem as Category;
            if (category != null)
            {
                    HtmlGenericControl tileFrame = e.Item.FindControl<HtmlGenericControl>("tileFrame");
                    // For a left-to-right user on the Getting Started tile, the attributes are
                    // sizex="2" and sizey="6" and the class is "sqdb-tile-frame sqdb-tile-2x
                    // sqdb-tile-6y gettingStartedCategory sqdb-tile-frame-left".
                    tileFrame.Attributes.Add("sizex", category.X.ToString());
                    tileFrame.Attributes.Add("sizey", category.Y.ToString());

                    tileFrame.Attributes["class"] = string.Format(
                        "sqdb-tile-frame sqdb-tile-{0}x sqdb-tile-{1}y {2} {3}",
                        category.X, category.Y, category.CssClass, CurrentUser.CurrentUserInfo.Ltr ? "sqdb-tile-frame-left" : "sqdb-tile-frame-right"
                    );

                    HtmlTableRow titleRow = e.Item.FindControl<HtmlTableRow>("titleRow");



                    titleRow.Attributes["title"] = category.Tooltip;

                    HtmlTable itemContainer = e.Item.FindControl<HtmlTable>("itemContainer");
                    itemContainer.Attributes["class"] = "dashboard-category-item";

                    Label categoryLabel = e.Item.FindControl<Label>("categoryLabel");
                    categoryLabel.Text = category.Text;

                    Image categoryImage = e.Item.FindControl<Image>("categoryImage");
                    categoryImage.ImageUrl = category.ImageUrl;

                    Repeater taskList = e.Item.FindControl<Repeater>("taskList");

                    // Binding the inner repeater here raises onTaskListItemDataBound for each task
                    // of this category.
                    taskList.DataSource = category.Tasks;
                    taskList.DataBind();
                    // The organization tile is recognised by its display text, not by a key, so
                    // this test depends on the text being taken from the same resource string.
                    if (category.Text == RsText.ManageOrganizationStructure)
                    {

                        PlaceHolder informationPlaceHolder = e.Item.FindControl<PlaceHolder>("InformationPlaceHolder");
                        // These panels are created and added again on every bind, because
                        // dynamically added controls are not restored from ViewState.
                        Panel lastSyncDatePanel = new Panel { ID = "LastSyncDatePanel" };
                        Panel lastSyncStatePanel = new Panel { ID = "LastSyncStatePanel" };

                        informationPlaceHolder.Controls.Add(lastSyncDatePanel);
                        informationPlaceHolder.Controls.Add(lastSyncStatePanel);

                        var adSyncService = GetService<IActiveDirectoryAdministrationService>();
                        var adSSStatus = adSyncService.GetState();
                        // Uses the user's time zone base offset, which carries no daylight-saving
                        // adjustment.
                        TimeSpan curentUserTimeOffset = Engine.GetCurrentUser().CurrentUserInfo.TimeZone.BaseUtcOffset;

                        // Encode mode HTML-encodes the text. The date shows abbreviated month,
                        // two-digit day, year, then 12-hour time with AM/PM; when no sync has
                        // finished, the value part is left empty.
                        lastSyncDatePanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = string.Format("{0}: {1}", RsText.LastADSSSync, (adSSStatus.LastSyncEndDate.HasValue ? adSSStatus.LastSyncEndDate.Value.ToOffset(curentUserTimeOffset).ToString("MMM dd, yyyy, hh:mm tt") : string.Empty)) });
                        // The sync state's enum name is used as a resource key, so each state
                        // needs a matching resource entry to show a label.
                        lastSyncStatePanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = string.Format("{0}: {1}", RsText.Status, RsText.ResourceManager.GetString(adSSStatus.State.ToString())) });

                        // The key and type make the script register once per page even if the bind
                        // runs again. The script relies on the page's script variables timerId and
                        // CheckADSSStatus, and starts a 60000 ms (one minute) interval only when
                        // no timer exists yet.
                        ScriptManager.RegisterStartupScript(this, GetType(), "ADSS Status", "if (timerId == null) { timerId = setInterval(CheckADSSStatus, 60000); }", true);
                    }
            }
        }

        /// <summary>
        /// A task has three outcomes: hidden when not Visible; inert text when Value is empty;
        /// otherwise a link that calls onTaskClick or, for help and video keys, opens the online
        /// help site.
        /// </summary>
        protected void onTaskListItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Task task = e.Item.DataItem as Task;

            if (task != null)
            {
                if (task.Visible)
                {
                    LinkButton taskLink = e.Item.FindControl<LinkButton>("taskLink");
                    taskLink.ToolTip = task.Tooltip;
                    taskLink.Text = task.Text;

                    if (task.Value != string.Empty)
                    {
                        // The default client action; for help keys it is overwritten below.
                        // Returning the result of onTaskClick lets the script decide whether the
                        // postback goes ahead.
                        taskLink.OnClientClick = string.Format("return onTaskClick(\"{0}\");", task.Value);

                        // Only keys in this list reach the switch. "visitOnlineHelp" is in the
                        // list but has no case, so it falls to the default and opens Home.aspx.
                        if ((task.Value == "viewOrientationVideo"
                             || task.Value == "gettingStartedWithSequence"
                             || task.Value == "visitOnlineHelp"
                             || task.Value == "processCreationVideo"
                                || task.Value == "creatingBPMApplicationsQuickly"
                             || task.Value == "buildingAndChangingBPMApplications"
                                || task.Value == "creatingAnalyticsDashboards"
                             || task.Value == "administrationIntroVideo"
                             || task.Value == "buildingAWorkflow"
                             || task.Value == "definingFormControls"
                             || task.Value == "gettingStartedTutorial"
                             || task.Value == "humanActivities"
                            )
                        )
                        {
                            String link = "";
                            switch (task.Value)
                            {
                                    case "viewOrientationVideo":
                                    link = "Administration%20Intro%20Video.aspx";
                                    break;
                                case "gettingStartedWithSequence":
                                    link = "Getting%20Started%20with%20SEQUENCE%207.aspx";
                                    break;
                                case "processCreationVideo":
                                    link = "Creating%20Business%20Process%20Applications%20Quickly.aspx";
                                    break;
                                 case "creatingBPMApplicationsQuickly":
                                    link = "Creating%20Business%20Process%20Applications%20Quickly.aspx";
                                    break;
                                case "buildingAndChangingBPMApplications":
                                    link = "Rapidly%20Building%20and%20Changing%20High%20End%20Business%20Process%20Applications.aspx";
                                    break;
                                case "creatingAnalyticsDashboards":
                                    link = "Sequence%20Analytics%20-%20Video.aspx";
                                    break;
                                case "administrationIntroVideo":
                                    link = "Administration%20Intro%20Video.aspx";
                                    break;
                                case "buildingAWorkflow":
                                    link = "Getting%20Started%20with%20Sequence%20-%20Exercise.pdf";
                                    break;
                                case "definingFormControls":
                                    link = "UX%20Studio%20Defining%20Controls.pdf";
                                    break;
                                case "gettingStartedTutorial":
                                    link = "Getting%20Started%20with%20SEQUENCE%207.aspx";
                                    break;
                                case "humanActivities":
                                    link = "Human%20Activities.aspx";
                                    break;

                                default:
                                    link = "Home.aspx";
                                    break;
                            }

                            // The encrypted product key is appended to the help URL as the
                            // ProductKey query value.
                            string productKey = Cryptography.Encrypt(WorkflowRuntimeEnvironment.LicenseContext.ProductKey); 
                            // Because onlineHelpPath ends in "/", Path.Combine appends the page
                            // name directly; for "buildingAWorkflow" the URL is onlineHelpPath
                            // followed by
                            // "Getting%20Started%20with%20Sequence%20-%20Exercise.pdf?ProductKey="
                            // and the key. Returning false stops the LinkButton's postback.
                            taskLink.OnClientClick = string.Format("window.open(\"{0}?ProductKey={1}&LinkedId=/LearnMoreNavigator.aspx\"); return false;",Path.Combine(onlineHelpPath, link), productKey);
                        }
                    }
                    else
                    {
                        // Rows with no action, such as the installation details, get a normal
                        // cursor and a click handler that cancels the postback.
                        taskLink.Style.Add(HtmlTextWriterStyle.Cursor, "default");
                        taskLink.OnClientClick = "return false;";
                    }
                }
                else
                {
                    // Hides the whole repeater item, so the task leaves no empty row.
                    e.Item.Visible = false;
                }
            }
        }

        /// <summary>
        /// Fills a ListView item from a Category: label, image and its own actionList repeater
        /// bound to the category's tasks.
        /// </summary>
        protected void onViewOpertaionsDataBound(object sender, ListViewItemEventArgs e)
        {

            ListViewDataItem item = (ListViewDataItem)e.Item;
            Category operation = item.DataItem as Category;
            if (operation != null)
            {
                item.FindControl<Label>("categoryLabel").Text = operation.Text;
                item.FindControl<Image>("categoryImage").ImageUrl = operation.ImageUrl;

                Repeater actionList = item.FindControl<Repeater>("actionList");

                actionList.DataSource = operation.Tasks;
                actionList.DataBind();
            }
        }
        #endregion

        /// <summary>
        /// Each row's text is a localized label, a colon and the value; the raw value is also the
        /// tooltip, and Value is empty so the row is inert. The rows come in this order: server
        /// name, assembly file version, database name, database version, license expiration and
        /// active user count.
        /// </summary>
        private List<Task> GetInstallationDetails()
        {
            var tasks = new List<Task>();

            // The host name taken from the request's SERVER_NAME variable.
            var serverName = Request.ServerVariables["SERVER_NAME"];
            tasks.Add(new Task(RsText.ServerName + ": " + serverName, string.Empty, serverName, true));

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Reads the file version resource of the assembly holding this page's code, from its
            // file on disk.
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            var fileVersion = fvi.FileVersion;
            tasks.Add(new Task(RsText.AssemblyVersions + ": " + fileVersion, string.Empty, fileVersion, true));

            // get the DB name
            var databaseNameBuilder = new System.Data.Common.DbConnectionStringBuilder();
            databaseNameBuilder.ConnectionString = ConfigUtil.GetDatabase().ConnectionString;
            object databaseNameObject;
            // Keyword lookup in the generic builder is case-insensitive but has no synonyms, so a
            // connection string that names the database with another keyword, such as Database,
            // gives an empty name here.
            databaseNameBuilder.TryGetValue("initial catalog", out databaseNameObject);
            var databaseName = (databaseNameObject ?? string.Empty).ToString();
            tasks.Add(new Task(RsText.DatabaseName + ": " + databaseName, string.Empty, databaseName, true));


            string expiraionDate = "NA";
            // "NA" stays when there is no license context or the expiration is DateTime.MaxValue;
            // any other date is shown in the current culture's short date format.
            if (WorkflowRuntimeEnvironment.LicenseContext != null && WorkflowRuntimeEnvironment.LicenseContext.ExpirationDate != DateTime.MaxValue)
                expiraionDate = WorkflowRuntimeEnvironment.LicenseContext.ExpirationDate.ToShortDateString();

            string dbVersion = string.Empty;
            string userCount = string.Empty;
            // Only the first row of the product information is read; if there is none, version and
            // user count stay empty strings. The using block disposes the reader.
            using (IDataReader reader = Engine.GetService<IAdministrationServiceEx>().GetProductInformation())
            {
                if (reader.Read())
                {
                    dbVersion = reader.Get<string>("fldVersion");
                    userCount = reader.Get<int>("ActiveUsers").ToString();
                }
            }

            tasks.Add(new Task(RsText.DatabaseVersion + ": " + dbVersion , string.Empty, dbVersion, true));
            tasks.Add(new Task(RsText.LicenseExpirationDate + ": " + expiraionDate, string.Empty, expiraionDate, true));
            tasks.Add(new Task(RsText.NumberActiveUsers + ": " + userCount, string.Empty, userCount, true));

            return tasks;
        }
    }
}
