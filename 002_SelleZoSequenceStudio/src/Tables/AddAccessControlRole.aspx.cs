using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.Utility;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.BasePages.ObsMasterPageFixing;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
    /// <summary>
    /// Add Role Page
    /// </summary>
    public partial class AddAccessControlRole : TableAddBasePage
    {
        /// <summary>
        /// Gets the table id.
        /// </summary>
        /// <value>The table id.</value>
        public override Guid TableId
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Gets the query path.
        /// </summary>
        /// <value>The query path.</value>
        public override string QueryPath
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Gets the module id.
        /// </summary>
        /// <value>The module id.</value>
        protected virtual Guid ModuleId
        {
            get
            {
                Guid moduleId;
                // A missing or malformed ModuleId leaves the value as Guid.Empty.
                GuidUtil.TryParse(Request.QueryString["ModuleId"], out moduleId);
                return moduleId;
            }
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <value>The direction.</value>
        protected override internal string Direction
        {
            get
            {
                return "Ltr";
            }
        }

        /// <summary>
        /// The page always renders with British English culture regardless of the user's settings.
        /// </summary>
        protected override void InitializeCulture()
        {
            this.Page.Culture = "en-GB";
            this.Page.UICulture = "en-GB";
        }

        /// <summary>
        /// Gets the access permission for that class.
        /// </summary>
        /// <returns></returns>
        protected override TablePermissionAccess GetAccessPermission()
        {
            return TablePermissionAccess.Write;
        }

        protected virtual string ComponentName
        {
            get
            {
                return Request.QueryString["ComponentName"];
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Master.AddButtonClick += OnAddButtonClick;
            // The component name is script-encoded and then URI-encoded on the client, so quotes
            // or ampersands in it cannot break the cancel script.
            this.Master.CancelClientClick = "window.navigate('AccessControlRoles.aspx?ModuleId=" + ModuleId + "&ComponentName='+encodeURIComponent('" + HttpUtility.JavaScriptStringEncode(ComponentName) + "'));";
        }

        /// <summary>
        /// Sets the titles.
        /// </summary>
        protected override void SetTitles()
        {
            // The title resource key is "SecuriryRole" followed by the module id as 32 uppercase
            // hex digits with no dashes.
            this.lblTableName.Text = RsTableNames.ResourceManager.GetString("SecuriryRole" + ModuleId.ToString("N").ToUpper());
        }

        protected void OnAddButtonClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    var roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId, true);
                    // The role is saved first so that its rule set exists before the permissions
                    // are applied to it.
                    Role r = roleManager.Roles.Add(this.AccessControlRole.Name, this.AccessControlRole.Description);

                    roleManager.AcceptChanges();

                    AuthorizedComponentRule re = r.RuleSet[this.ComponentName];

                    // Reading these lists makes the control collect the choices posted in the
                    // form.
                    var allowedActions = this.AccessControlRole.AllowedActions;
                    var deniedActions = this.AccessControlRole.DeniedActions;
                    foreach (var action in re.Actions)
                    {
                        AuthorizedActionAccessType accessType = AuthorizedActionAccessType.NotSpecified;
                        // Allow takes precedence here when an action appears in both lists;
                        // actions in neither list are set to not specified.
                        if (allowedActions.Any(k => k == action.Value))
                        {
                            accessType = AuthorizedActionAccessType.Permit;
                        }
                        else if (deniedActions.Any(k => k == action.Value))
                        {
                            accessType = AuthorizedActionAccessType.Deny;
                        }

                        re[action.Name] = accessType;
                    }

                    // A second save stores the permission rules; if it fails, the role created by
                    // the first save remains.
                    roleManager.AcceptChanges();

                    RedirectDataViewPage();
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    // Errors are logged and shown, and the user stays on the page.
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                    GetService<IUIService>().ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Called by the ASP.NET page framework to notify center controls that use composition-based implementation 
        /// to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The child control needs the module and component before it binds or validates, so
            // they are passed on as soon as children exist.
            this.AccessControlRole.ModuleId = ModuleId;
            this.AccessControlRole.ComponentName = ComponentName;
        }

        protected override void RedirectDataViewPage()
        {
            Response.Redirect("AccessControlRoles.aspx?ModuleId=" + ModuleId+ " &ComponentName="+ComponentName, true);
        }

        /// <summary>
        /// Gets the master page of type AddUserPage.
        /// </summary>
        /// <value>The master.</value>
        public TableAddPage Master
        {
            // Callers rely on this page always using the table add master page; any other master
            // makes the cast throw.
            get { return (TableAddPage)base.Master; }
        }
    }
}
