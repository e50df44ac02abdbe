/*
 * Lets an administrator choose which Active Directory user properties are imported, through a
 * wizard page with a grid of property names. On first load it reads the names already imported
 * from the AD administration service, then reads the user class schema from the configured domain
 * and binds its sorted mandatory and optional property names to the grid. The row-bound handler
 * then fills each row with the property's syntax, its multi-valued flag and a derived SQL column
 * type. If the directory cannot be reached, the grid is bound to an embedded XML list of defaults
 * and a login dialog opens, whose callback reruns the load through btnLogin_Click. Finish sends
 * the checked user rows and a fixed set of organization properties to the service, then closes the
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Administration.ActiveDirectory.GroupMapping;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Administration;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ActiveDirectory
{
    /// <summary>
    /// Wizard page behind the administrator-only check of ActiveDirectorySecuredPage; all state
    /// below lives for one request only.
    /// </summary>
    public class ADProperties : ActiveDirectorySecuredPage
    {
        #region Fields
        /// <summary>
        /// Schema container path taken from the user class entry; the row-bound handler appends "/"
        /// plus a property name to reach that property's schema object. It is set only when the
        /// live directory bind succeeds.
        /// </summary>
        protected string ADClassParentPath;
        #endregion
        #region Members

        /// <summary>
        /// Used both for the schema class entry and for every per-row property entry, so all binds
        /// use the same authentication flags.
        /// </summary>
        protected AuthenticationTypes authType = AuthenticationTypes.Secure | AuthenticationTypes.ReadonlyServer;
        /// <summary>
        /// Used as a set of already-imported property names (values are always null) to preselect
        /// row checkboxes.
        /// </summary>
        protected new Dictionary<string, string> hProperties;
        /// <summary>
        /// Null unless a login posted credentials through the hidden fields, in which case the
        /// directory binds use them.
        /// </summary>
        protected string UserName;
        protected string Password;
        /// <summary>
        /// Switches dgProperties_ItemDataBound from live schema lookups to lookups in
        /// defaultProperties.
        /// </summary>
        private bool useDefaultProperties = false;
        private XDocument defaultProperties = null;
        private HtmlInputHidden hdU;
        private HtmlInputHidden hdP;
        private RadGrid dgProperties;
        #endregion

        #region WebControls

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActiveDirectoryPropertiesWizard;

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The hidden fields and grid sit inside the wizard template, so they are found by id
            // rather than declared as page fields.
            this.hdU = this.ActiveDirectoryPropertiesWizard.FindControl<HtmlInputHidden>("hdU");
            this.hdP = this.ActiveDirectoryPropertiesWizard.FindControl<HtmlInputHidden>("hdP");
            this.dgProperties = this.ActiveDirectoryPropertiesWizard.FindControl<RadGrid>("dgProperties");
        }
        #endregion
        #region OnPreRender
        /// <summary>
        /// Triggers before the control is rendered
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetStyles();
        }
        #endregion

        #region Page_Load
        /// <summary>
        /// Postbacks do not rebind, so the checkbox states the user posts are still in the grid
        /// when btnFinish_Click reads them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                GetCurrentProperties();

                FillDataGrid();
            }
        }
        #endregion

        #region GetCurrentProperties
        /// <summary>
        /// Checks in which properties are imported in AD
        /// </summary>
        private void GetCurrentProperties()
        {
            // Recreated on each call, so a reload through btnLogin_Click starts from the service's
            // current list.
            hProperties = new Dictionary<string, string>();
            IActiveDirectoryAdministrationService adService = Engine.GetService<IActiveDirectoryAdministrationService>();

            foreach (ActiveDirectoryPropertyInfo propInfo in adService.GetCurrentActiveDirectoryProperties(PropertyType.User))
            {
                // Only key presence matters; a name returned twice simply sets the same key again.
                hProperties[propInfo.PropertyName] = null;
            }
        }
        #endregion

        #region FillDataGrid
        /// <summary>
        /// Fills the data grid with all the available user properties
        /// </summary>
        private void FillDataGrid()
        {
            DirectoryEntry dirEntry = null;

            try
            {
                string userPath = string.Format("LDAP://{0}:389/schema/user", WebConfigurationManager.AppSettings["DefaultADDomain"]);

                // Credentials arrive only after the login dialog; the hidden fields are blanked
                // right after reading, so the values are not rendered back into the page.
                if (this.hdU.Value.Length > 0)
                {
                    this.UserName = this.hdU.Value;
                    this.Password = this.hdP.Value;
                    this.hdU.Value = string.Empty;
                    this.hdP.Value = string.Empty;
                }
                else
                {
                    this.UserName = null;
                    this.Password = null;
                }

                // With null user name and password the entry binds with the process's own
                // credentials.
                dirEntry = new DirectoryEntry(userPath, this.UserName, this.Password, authType);
                // Forces the bind now, so an unreachable server throws COMException inside this
                // try and triggers the default-property fallback.
                dirEntry.RefreshCache();
                dirEntry.UsePropertyCache = false;

                // The native schema object exposes the class's property name lists as object
                // arrays.
                ActiveDs.IADsClass classEntry = (ActiveDs.IADsClass)dirEntry.NativeObject;

                var mandatoryProperties = (object[])classEntry.MandatoryProperties;
                var OptionalProperties = (object[])classEntry.OptionalProperties;


                ADClassParentPath = classEntry.Parent;

                // Mandatory and optional names are merged and sorted with the default comparer, so
                // e.g. "sn", "cn", "mail" bind as "cn", "mail", "sn".
                var arLst = new ArrayList(mandatoryProperties);
                arLst.AddRange(OptionalProperties);
                //sort the properties
                arLst.Sort();

                //bind all the user properties to the data grid
                this.dgProperties.DataSource = arLst;
                this.dgProperties.DataBind();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //Failed to communicate to AD server, use default properties instead
                this.FillDataGridWithDefaultProperties();

                #region Registering jScript

                // The grid is first filled with defaults so the page stays usable; the script then
                // opens ADLogin.aspx modally, and a true result clicks the element whose id ends
                // in btnLogin, posting back to btnLogin_Click. A false result only shows an alert.
                StringBuilder strScript = new StringBuilder();
                strScript.Append(@"
<script>
<!--
	");
                strScript.Append(@"var callback = function(retValue){");

                strScript.Append(@"if (retValue)
	{
		");
                strScript.Append(@"$(""input[id$='btnLogin']"").click();
	}
	");
                strScript.Append(@"else
		");
                strScript.Append(@"alert(""Failed to connect to Active Directory."");
");

                strScript.Append(@"
}
");
                // The current window is passed as the dialog argument, and the callback receives
                // the dialog's return value.
                strScript.AppendFormat(@"top.showModalDialog(""{0}"",window,""resizable:no;status:no;scroll:no;dialogHeight:300px;dialogWidth:400px"", callback);
	", Page.ResolveUrl("~/Web/UI/ActiveDirectory/ADLogin.aspx"));
                strScript.Append(@"//-->
</script>
");
                #endregion

                //Register script that will open it as a modal dialog
                ScriptManager.RegisterStartupScript(this, typeof(Page), "COMException", strScript.ToString(), false);
            }
            catch (Exception ex)
            {
                // Error logging
                Util.LogError(ex, "ADProperties.aspx", "FillDataGrid");
            }
            finally
            {
                // Runs whether the bind succeeded or failed, so the schema entry is closed on
                // every path that created it.
                if (dirEntry != null)
                {
                    //Perform cleanup after communicating with AD server
                    dirEntry.Close();
                }
            }
        }

        /// <summary>
        /// Binds the grid to the embedded default list and stores the document for the per-row
        /// lookups; the flag is set before DataBind because dgProperties_ItemDataBound runs during
        /// DataBind and checks it.
        /// </summary>
        private void FillDataGridWithDefaultProperties()
        {
            defaultProperties = LoadDefaultProperties();
            this.useDefaultProperties = true;
            this.dgProperties.Height = System.Web.UI.WebControls.Unit.Pixel(286);

            // Projects each root child's name attribute and sorts it, so the grid gets plain
            // strings just as in the live path.
            this.dgProperties.DataSource = from e in defaultProperties.Root.Elements()
                                           select e.Attribute("name").Value into name
                                           orderby name
                                           select name;
            this.dgProperties.DataBind();
        }

        private XDocument LoadDefaultProperties()
        {
            XDocument schema = null;

            // Reads the XML embedded in this assembly under this manifest name and parses it
            // through the project's XmlReaderUtil reader.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Design.Web.UI.ActiveDirectory.DefaultUserProperties.xml"))
            {
                using (XmlReader xtr = XmlReaderUtil.CreateSafeXmlReader(stream))
                {
                    schema = XDocument.Load(xtr);
                }
            }

            return schema;
        }

        #endregion

        #region ADSyntaxToSQLType
        /// <summary>
        /// Utility function that returns 
        /// the SQL Column type based on an AD syntax
        /// </summary>
        private string ADSyntaxToSQLType(string Syntax)
        {
            // Maps a directory syntax name to a SQL column type, e.g. "Boolean" gives "bit" and
            // "DN" gives "nvarchar(500)"; an unlisted syntax yields the text "not supported",
            // which then shows in the row's SQL type label. It is called only for single-valued
            // properties in live mode.
            switch (Syntax)
            {
                case "AccessPointDN":
                case "CaseExactString":
                case "CaseIgnoreString":
                case "DirectoryString":
                case "IA5String":
                case "NumericString":
                case "OID":
                case "PresentationAddress":
                case "PrintableString":
                    return "nvarchar(100)";
                case "DNWithString":
                case "DN":
                    return "nvarchar(500)";
                case "Boolean":
                    return "bit";
                case "DNWithBinary":
                case "ORName":
                    return "uniqueidentifier";
                case "INTEGER":
                    return "int";
                case "GeneralizedTime":
                case "INTEGER8":
                case "Interval":
                case "UTCTime":
                    return "datetime";
                case "ObjectSecurityDescriptor":
                    return "varbinary(100)";
                case "OctetString":
                case "SID":
                    return "nvarchar(250)";
                default:
                    return "not supported";
            }
        }
        #endregion

        #region ButtonClick

        #region btnFinish_Click
        /// <summary>
        /// User has selected all the user properties he wants to import and presses Finish
        /// Fill a list of ActiveDirectoryPropertyInfo and call the service to update
        /// the AD configuration
        /// </summary>
        protected void btnFinish_Click(object sender, EventArgs e)
        {
            try
            {
                IActiveDirectoryAdministrationService adService = Engine.GetService<IActiveDirectoryAdministrationService>();
                // Reads checkbox and label values as posted from the grid rows bound on the first
                // load.
                IList<ActiveDirectoryPropertyInfo> userProperties = GetSelectedUserProperties();
                IList<ActiveDirectoryPropertyInfo> organizationProperties = GetSelectedOrganizationProperties();

                adService.UpdateActiveDirectoryProperties(userProperties, organizationProperties);

                // The dialog is closed only when the update call returns without throwing;
                // otherwise the catch logs the error and shows an alert.
                AddCloseWindowScript();
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "ADProperties.aspx", "btnFinish_Click");

                #region Registering jScript

                StringBuilder strScript = new StringBuilder();
                strScript.Append(@"
<script>
<!--
	");
                strScript.AppendFormat(@"alert(""Failed to update the properties collection!"");
", new object());
                strScript.Append(@"//-->
</script>
");
                #endregion

                //Register script that shows the failure message
                ScriptManager.RegisterStartupScript(this, typeof(Page), "Update Failure", strScript.ToString(), false);

            }
        }
        #endregion

        #region GetSelectedUserProperties
        /// <summary>
        /// Return all the properties the user has selected
        /// </summary>
        private IList<ActiveDirectoryPropertyInfo> GetSelectedUserProperties()
        {
            IList<ActiveDirectoryPropertyInfo> userProperties = new List<ActiveDirectoryPropertyInfo>();
            // Each row's name, syntax and SQL type come from the label texts set when the row was
            // bound.
            foreach (GridDataItem item in this.dgProperties.Items)
            {
                Label lblPropName = (Label)item.FindControl("lblPropertyName");
                Label lblADSyntax = (Label)item.FindControl("lblPropertyADSyntax");
                Label lblSQLType = (Label)item.FindControl("lblPropertySQLType");
                CheckBox chkMultiValued = (CheckBox)item.FindControl("chkMultiValued");
                CheckBox chkSelect = (CheckBox)item.FindControl("chkSelect");

                if (chkSelect.Checked)
                {
                    string propName = lblPropName.Text;
                    string adSyntax = lblADSyntax.Text;
                    string sqlType = lblSQLType.Text;

                    // Checked rows become User-typed entries carrying the row's multi-valued
                    // state.
                    userProperties.Add(new ActiveDirectoryPropertyInfo(propName, PropertyType.User, chkMultiValued.Checked, adSyntax, sqlType));
                }
            }
            return userProperties;
        }
        #endregion

        #region GetSelectedOrganizationProperties
        /// <summary>
        /// Return the fixed organizations if any
        /// </summary>
        private IList<ActiveDirectoryPropertyInfo> GetSelectedOrganizationProperties()
        {
            // A fixed list of seven organization properties, sent on every Finish no matter what
            // is selected in the grid.
            var organizationProperties = new List<ActiveDirectoryPropertyInfo>();
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("distinguishedName", PropertyType.Organization, false, "DN", "nvarchar(500)"));
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("member", PropertyType.Organization, true, "DN", "nvarchar(max)"));
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("name", PropertyType.Organization, false, "DirectoryString", "nvarchar(100)"));
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("objectGUID", PropertyType.Organization, false, "OctetString", "uniqueidentifier"));
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("whenChanged", PropertyType.Organization, false, "GeneralizedTime", "datetime"));
            
            //New properties for group mapping
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("objectSid", PropertyType.Organization, false, "OctetString", "nvarchar(250)"));
            organizationProperties.Add(new ActiveDirectoryPropertyInfo("tokenGroups", PropertyType.Organization, true, "OctetString", "nvarchar(max)"));

            return organizationProperties;
        }
        #endregion
        #region AddCloseWindowScript
        private void AddCloseWindowScript()
        {
            #region Registering jScript

            string scriptText = @"
<script type=""text/javascript"">
<!--
	 top.closeDialog(window);
//-->
</script>
";
            #endregion

            //Register script that closes the dialog
            ScriptManager.RegisterStartupScript(this, typeof(Page), "close window", scriptText, false);
        }
        #endregion

        #endregion

        #region OnItemDataBound
        /// <summary>
        /// Runs once per grid row during DataBind; in both modes the row's data item is a property
        /// name string.
        /// </summary>
        protected void dgProperties_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data rows have no such controls and are skipped.
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                Label lblPropName = (Label)e.Item.FindControl("lblPropertyName");
                Label lblADSyntax = (Label)e.Item.FindControl("lblPropertyADSyntax");
                Label lblSQLType = (Label)e.Item.FindControl("lblPropertySQLType");
                CheckBox chkMultiValued = (CheckBox)e.Item.FindControl("chkMultiValued");
                CheckBox chkSelect = (CheckBox)e.Item.FindControl("chkSelect");

                string propertyName = e.Item.DataItem.ToString();

                if (this.useDefaultProperties)
                {
                    // Finds the default entry whose name attribute matches the row and reads its
                    // adSyntax, sqlType and multiValued attributes.
                    XElement prop = this.defaultProperties.Root.Elements().FirstOrDefault(el => el.Attribute("name").Value == propertyName);

                    lblPropName.Text = propertyName;
                    lblADSyntax.Text = prop.Attribute("adSyntax").Value;
                    lblSQLType.Text = prop.Attribute("sqlType").Value;

                    // Compared with bool.TrueString, so only the exact text "True" marks a
                    // property as multi-valued.
                    chkMultiValued.Checked = prop.Attribute("multiValued").Value == bool.TrueString;
                    chkSelect.Checked = this.hProperties.ContainsKey(propertyName);
                }
                else
                {
                    // A separate entry is opened per row and released by the using block once the
                    // row is filled.
                    using (DirectoryEntry dirEntry = new DirectoryEntry())
                    {
                        dirEntry.AuthenticationType = authType;
                        dirEntry.UsePropertyCache = false;

                        // Credentials are applied only when the login supplied them, matching the
                        // bind used in FillDataGrid.
                        if (this.UserName != null)
                        {
                            dirEntry.Username = this.UserName;
                            dirEntry.Password = this.Password;
                        }

                        dirEntry.Path = this.ADClassParentPath + @"/" + propertyName;

                        ActiveDs.IADsProperty dsProp = (ActiveDs.IADsProperty)dirEntry.NativeObject;

                        lblPropName.Text = propertyName;
                        lblADSyntax.Text = dsProp.Syntax;

                        chkMultiValued.Checked = dsProp.MultiValued;

                        // objectGUID and distinguishedName get fixed types; any other multi-valued
                        // property gets nvarchar(max); single-valued ones go through
                        // ADSyntaxToSQLType, e.g. a single-valued DirectoryString property gives
                        // "nvarchar(100)".
                        switch (propertyName)
                        {
                            case "objectGUID":
                                lblSQLType.Text = "uniqueidentifier";
                                break;
                            case "distinguishedName":
                                lblSQLType.Text = "nvarchar(500)";
                                break;
                            default:
                                if (dsProp.MultiValued)
                                {
                                    lblSQLType.Text = "nvarchar(max)";
                                }
                                else
                                {
                                    lblSQLType.Text = ADSyntaxToSQLType(dsProp.Syntax);
                                }
                                break;
                        }
                    }
                }

                // Preselects rows already imported, in both default and live mode.
                chkSelect.Checked = this.hProperties.ContainsKey(propertyName);

                //Disable required properties
                if (propertyName == "distinguishedName" ||
                    propertyName == "givenName" ||
                    propertyName == "objectGUID" ||
                    propertyName == "sAMAccountName" ||
                    propertyName == "sn" ||
                    propertyName == "whenChanged" ||
                    propertyName == "objectSid" ||
                    propertyName == "tokenGroups")
                {
                    // These eight properties are always required, so their rows are shown disabled
                    // and forced to checked whatever the service returned.
                    lblPropName.Enabled = false;
                    lblSQLType.Enabled = false;
                    chkSelect.Enabled = false;
                    chkSelect.Checked = true;
                }
            }
        }
        #endregion
        #endregion

        #region SetStyles
        private void SetStyles()
        {
            // Called from OnPreRender on every request, so the stylesheet is registered on
            // postbacks too.
            RegisterStyleSheet("~/Web/UI/Resources/Styles/ActiveDirectory/ActiveDirectory.css", "adcss");
        }
        #endregion

        /// <summary>
        /// Target of the login dialog callback; it repeats the first-load steps so the grid is
        /// rebuilt with the credentials posted in the hidden fields.
        /// </summary>
        protected void btnLogin_Click(object sender, EventArgs e)
        {
            GetCurrentProperties();

            FillDataGrid();
        }
    } // End of Class

    /// <summary>
    /// Base page that limits access to administrators and supplies the message shown when access is
    /// refused.
    /// </summary>
    public class ActiveDirectorySecuredPage : AdministrationSecuredPage
    {
        #region IsAccessAllowed
        protected override bool IsAccessAllowed()
        {
            // A missing current user counts as not allowed, so the check yields false rather than
            // throwing.
            return CurrentUser?.IsAdministrator ?? false;
        }
        #endregion
        #region GetPermissionViolationMessage
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to access active directory settings.";
        }
        #endregion

    }
}
