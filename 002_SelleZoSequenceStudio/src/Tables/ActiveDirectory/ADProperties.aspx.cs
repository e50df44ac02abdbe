/*
 * Lets an administrator choose which Active Directory user attributes the system stores, and sends
 * that choice to the administration service. Page_Load runs GetCurrentProperties and then
 * FillDataGrid on the first request, or on a postback that carries credentials in hdU.
 * FillDataGrid reads the attribute names of the schema's user class over LDAP. If that bind fails
 * with a COMException, it binds a list from an embedded XML resource instead and registers a
 * script that opens a login dialog. During DataBind, dgProperties_ItemDataBound fills each row,
 * either from the XML or from the attribute's own schema object, depending on
 * useDefaultProperties. FillDataGrid sets that flag, along with UserName, Password and
 * ADClassParentPath, before binding. btnFinish_Click then saves the checked rows together with a
 * fixed set of organization attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Microsoft.Win32;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Studio;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Routing;
namespace SelleZo.Sequence.Studio.Tables.ActiveDirectory
{
    ///<summary>
    ///Represents the class behind the ADProperties.aspx page.</summary>
    public class ADProperties : ActiveDirectorySecuredPage
    {
        /// <summary>
        /// ADsPath of the schema container that holds the user class, read from IADsClass.Parent.
        /// ItemDataBound appends "/" and a property name to it to reach that attribute's schema
        /// object.
        /// </summary>
        protected string ADClassParentPath;
        /// <summary>
        /// Keys are the names of the user properties already configured, and every value is null.
        /// Only key membership is used, to pre-check rows.
        /// </summary>
        protected System.Collections.Hashtable hProperties;
        /// <summary>
        /// Credentials entered in the login dialog, kept for this request only. When null,
        /// DirectoryEntry binds with the credentials of the process's security context.
        /// </summary>
        protected string UserName;
        protected string Password;
        /// <summary>
        /// True once the schema could not be read. ItemDataBound then takes its values from the
        /// embedded XML instead of querying the directory for each row.
        /// </summary>
        private bool useDefaultProperties;
        protected AuthenticationTypes authType;
        #region WebControls.

        /// <summary>Represents the Form1 control.</summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        /// <summary>Represents the PageScriptManager control.</summary>
        protected System.Web.UI.ScriptManager PageScriptManager;

        /// <summary>Represents the dgProperties control.</summary>
        protected SelleZo.Rad.Web.UI.RadGrid dgProperties;

        /// <summary>Represents the hdU control.</summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdU;

        /// <summary>Represents the hdP control.</summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdP;

        /// <summary>Represents the btnFinish control.</summary>
        protected System.Web.UI.WebControls.Button btnFinish;
        #endregion

        public ADProperties()
        {
            // Secure requests an authenticated bind, and ReadonlyServer allows the bind to use a
            // read-only domain controller. Both the class bind and every per-attribute bind use
            // these flags.
            this.authType = AuthenticationTypes.Secure | AuthenticationTypes.ReadonlyServer;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Other postbacks, such as the Finish click, skip rebinding. Rebinding here would
            // reset the checkboxes from hProperties before btnFinish_Click reads what the user
            // checked.
            if (!this.IsPostBack || this.hdU.Value.Length > 0)
            {
                this.GetCurrentProperties();
                this.FillDataGrid();
            }
        }

        private void GetCurrentProperties()
        {
            // A fresh table is built on every call, so names dropped from the configuration no
            // longer pre-check rows.
            this.hProperties = new Hashtable();
            var obsServiceV2 = this.Engine.GetService<IActiveDirectoryAdministrationService>();
            // Only User properties are read, because the organization attributes are a fixed list
            // in GetSelectedOrganizationProperties.
            var userProperties = obsServiceV2.GetCurrentActiveDirectoryProperties(PropertyType.User);
            foreach (var propertyInfo in userProperties)
            {
                this.hProperties[propertyInfo.PropertyName] = null;
            }
        }


        private void FillDataGrid()
        {
            DirectoryEntry entry = null;

            try
            {
                string path =
                    string.Format("LDAP://{0}:389/schema/user", WebConfigurationManager.AppSettings["DefaultADDomain"]);
                // The dialog's credentials are used once, then the hidden fields are cleared so
                // the values are not rendered back into the page.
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
								//Get schema class User
                entry = new DirectoryEntry(path, this.UserName, this.Password, this.authType);
                // Forces the bind now, inside the try block, so an unreachable server or rejected
                // credentials surface as the COMException handled below.
                entry.RefreshCache();
                entry.UsePropertyCache = false;

                // For a schema class entry, the underlying ADSI object implements IADsClass, which
                // exposes the class's attribute lists.
                var iADsClass = (ActiveDs.IADsClass)entry.NativeObject;

                // Both lists come back as object arrays of attribute name strings.
                var mandatoryProperties = (object[])iADsClass.MandatoryProperties;
                var optionalProperties = (object[])iADsClass.OptionalProperties;

								this.ADClassParentPath = iADsClass.Parent;

                // The mandatory and optional names are merged and sorted alphabetically. Each grid
                // row's DataItem is therefore a plain name string, which ItemDataBound reads with
                // ToString().
                var propList = new ArrayList(mandatoryProperties);
                propList.AddRange(optionalProperties);
                propList.Sort();

                this.dgProperties.DataSource = propList;
                // DataBind raises ItemDataBound for every row, and those handlers read
                // ADClassParentPath, UserName and Password. That is why those fields are assigned
                // before this line.
                this.dgProperties.DataBind();
            }
            catch (COMException)
            {
                //AD connection error.
                FillDataGridWithDefaultProperties();
                //Popup AD login window.
                StringBuilder sScript = new StringBuilder();
                // The script opens ADLogin.aspx as a modal dialog. A truthy return sets a wait
                // cursor and submits the first form; if that postback carries values in hdU and
                // hdP, Page_Load rebuilds the grid with them. Any other return shows an alert. The
                // grid is first filled with defaults so the page is usable either way.
                sScript.Append("\n<script>\n<!--\n\t");
                sScript.Append("var retValue = window.showModalDialog(\"ADLogin.aspx\",window,\"resizable:no;status:no;scroll:no;dialogHeight:300px;dialogWidth:400px\");\n\t");
                sScript.Append("if (retValue)\n\t{\n\t\t");
                sScript.Append("document.body.style.cursor = \"wait\";");
                sScript.Append("document.forms[0].submit();\n\t}\n\t");
                sScript.Append("else\n\t\t");
                sScript.Append("alert(\"Failed to connect to Active Directory.\");\n");
                sScript.Append("//-->\n</script>\n");
                // The last argument is false because the string already includes its own script
                // tags.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "COMException", sScript.ToString(), false);
            }
            catch (Exception ex)
            {
                // Other failures are only logged, so the grid keeps whatever state it had.
                Util.LogError(ex, "ADProperties.aspx", "FillDataGrid");
            }
            finally
            {
                if (entry != null)
                {
                    // Runs on success and on both catch paths, releasing the bound class entry.
                    entry.Close();
                }
            }
        }

        private void FillDataGridWithDefaultProperties()
        {
            XDocument xDoc = null;
            // Set before DataBind so every ItemDataBound call takes the XML branch.
            this.useDefaultProperties = true;
            // The same embedded resource is loaded through XmlReaderUtil.CreateSafeXmlReader, both
            // here and in ItemDataBound.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Studio.Tables.ActiveDirectory.DefaultUserProperties.xml"))
            {
                using (XmlReader xmlReader = Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(stream))
                {
                    xDoc = XDocument.Load(xmlReader);
                }
            }

            this.dgProperties.Height = Unit.Pixel(286);
            // Each child element of the root contributes its name attribute, sorted by name. This
            // mirrors the sorted list of names the schema path binds.
            this.dgProperties.DataSource = xDoc.Root.Elements().Select(
                e => e.Attribute("name").Value
                ).OrderBy(name => name);
            this.dgProperties.DataBind();
        }

        /// <summary>
        /// Maps an AD syntax name to SQL column type text shown in the grid. For example, "Boolean"
        /// gives "bit", "INTEGER8" gives "datetime" and "DN" gives "nvarchar(500)". Any unlisted
        /// syntax yields the literal text "not supported", which then appears as the row's SQL
        /// type.
        /// </summary>
        private string ADSyntaxToSQLType(string Syntax)
        {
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

        /// <summary>
        /// Sends the checked user properties and the fixed organization list in one service call,
        /// then closes the window. On any exception the error is logged, an alert is shown, and the
        /// window stays open.
        /// </summary>
        protected void btnFinish_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads the row state restored from the postback, which Page_Load left unbound
                // unless credentials were posted.
                IList<ActiveDirectoryPropertyInfo> userProperties = GetSelectedUserProperties();
                IList<ActiveDirectoryPropertyInfo> organizationProperties = GetSelectedOrganizationProperties();

                var obsServiceV2 = this.Engine.GetService<IActiveDirectoryAdministrationService>();
                obsServiceV2.UpdateActiveDirectoryProperties(userProperties, organizationProperties);

                AddCloseWindowScript();
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "ADProperties.aspx", "btnFinish_Click");
                StringBuilder sScript = new StringBuilder();
                sScript.Append("\n<script>\n<!--\n\t");
                sScript.AppendFormat("alert(\"Failed to update the properties collection!\");\n");
                sScript.Append("//-->\n</script>\n");
                ScriptManager.RegisterStartupScript(this, typeof(Page), "Update Failure", sScript.ToString(), false);
            }
        }

        /// <summary>
        /// Builds one entry per checked row, using the label texts that ItemDataBound rendered and
        /// the row's multi-valued checkbox. Unchecked rows are skipped, so an empty selection
        /// yields an empty list.
        /// </summary>
        private IList<ActiveDirectoryPropertyInfo> GetSelectedUserProperties()
        {
            IList<ActiveDirectoryPropertyInfo> properties = new List<ActiveDirectoryPropertyInfo>();
            string propName;
            string adSyntax;
            string sqlType;
            int multiValued;
            foreach (GridDataItem item in this.dgProperties.Items)
            {
                Label lblPropertyName = (Label)item.FindControl("lblPropertyName");
                Label lblADSyntax = (Label)item.FindControl("lblPropertyADSyntax");
                Label lblSqlType = (Label)item.FindControl("lblPropertySQLType");
                CheckBox chkbMultiValued = (CheckBox)item.FindControl("chkMultiValued");
                CheckBox chkbSelection = (CheckBox)item.FindControl("chkSelect");
                if (chkbSelection.Checked)
                {
                    propName = lblPropertyName.Text;
                    adSyntax = lblADSyntax.Text;
                    sqlType = lblSqlType.Text;
                    multiValued = chkbMultiValued.Checked ? 1 : 0;
                    properties.Add(new ActiveDirectoryPropertyInfo(propName, PropertyType.User, chkbMultiValued.Checked, adSyntax, sqlType));
                }
            }
            return properties;
        }

        /// <summary>
        /// Seven organization attributes are always sent, whatever the grid shows. The two
        /// multi-valued ones, member and tokenGroups, use nvarchar(max).
        /// </summary>
        private IList<ActiveDirectoryPropertyInfo> GetSelectedOrganizationProperties()
        {
            IList<ActiveDirectoryPropertyInfo> propInfo = new List<ActiveDirectoryPropertyInfo>();
            propInfo.Add(new ActiveDirectoryPropertyInfo("distinguishedName", PropertyType.Organization, false, "DN", "nvarchar(500)"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("member", PropertyType.Organization, true, "DN", "nvarchar(max)"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("name", PropertyType.Organization, false, "DirectoryString", "nvarchar(100)"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("objectGUID", PropertyType.Organization, false, "OctetString", "uniqueidentifier"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("whenChanged", PropertyType.Organization, false, "GeneralizedTime", "datetime"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("objectSid", PropertyType.Organization, false, "OctetString", "nvarchar(250)"));
            propInfo.Add(new ActiveDirectoryPropertyInfo("tokenGroups", PropertyType.Organization, true, "OctetString", "nvarchar(max)"));
            return propInfo;
        }

        /// <summary>
        /// Registered only after a successful update, so the dialog window closes itself when the
        /// page loads in the browser.
        /// </summary>
        private void AddCloseWindowScript()
        {
            StringBuilder sScript = new StringBuilder();
            sScript.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            sScript.Append("window.close();\n");
            sScript.Append("//-->\n");
            sScript.Append("</script>\n");
            ScriptManager.RegisterStartupScript(this, typeof(Page), "close window", sScript.ToString(), false);
        }

        /// <summary>
        /// Only data rows, plain or alternating, are filled; header and footer items fall through
        /// untouched.
        /// </summary>
        protected void dgProperties_ItemDataBound(object sender, GridItemEventArgs e)
        {
            string propertyName;
            GridItemType itemType = e.Item.ItemType;
            if (itemType == GridItemType.AlternatingItem || itemType == GridItemType.Item)
            {
                // Get the controls in the TemplateItem.
                Label lblPropertyName = (Label)e.Item.FindControl("lblPropertyName");
                Label lblPropertyADSyntax = (Label)e.Item.FindControl("lblPropertyADSyntax");
                Label lblPropertySQLType = (Label)e.Item.FindControl("lblPropertySQLType");
                CheckBox chkMultiValued = (CheckBox)e.Item.FindControl("chkMultiValued");
                CheckBox chkbSelect = (CheckBox)e.Item.FindControl("chkSelect");
                // The data item is the property name string from either source, such as "mail".
                propertyName = e.Item.DataItem.ToString();
                // XML branch: the row is filled from the element whose name attribute matches,
                // using its adSyntax, sqlType and multiValued attributes.
                if (this.useDefaultProperties)
                {
                    XDocument xDoc = null;
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Studio.Tables.ActiveDirectory.DefaultUserProperties.xml"))
                    {
                        using (XmlReader xmlReader = Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(stream))
                        {
                            xDoc = XDocument.Load(xmlReader);
                        }
                    }

                    XElement currentProperty = xDoc.Root.Elements().FirstOrDefault(
                        el => el.Attribute("name").Value == propertyName
                        );
                    lblPropertyName.Text = propertyName;
                    lblPropertyADSyntax.Text = currentProperty.Attribute("adSyntax").Value;
                    lblPropertySQLType.Text = currentProperty.Attribute("sqlType").Value;
                    // The comparison is ordinal against "True", so a multiValued value of "true"
                    // leaves the box unchecked.
                    chkMultiValued.Checked = currentProperty.Attribute("multiValued").Value == bool.TrueString;
                    chkbSelect.Checked = this.hProperties.ContainsKey(propertyName);
                }
                else
                {
                    using (DirectoryEntry entry = new DirectoryEntry())
                    {
                        entry.AuthenticationType = this.authType;
                        entry.UsePropertyCache = false;
                        // Credentials are applied only when the login dialog supplied them;
                        // otherwise the default security context binds.
                        if (this.UserName != null)
                        {
                            entry.Username = this.UserName;
                            entry.Password = this.Password;
                        }
                        entry.Path = ADClassParentPath + "/" + propertyName;
                        ActiveDs.IADsProperty iadsProperty = (ActiveDs.IADsProperty)entry.NativeObject;
                        lblPropertyName.Text = propertyName;
                        lblPropertyADSyntax.Text = iadsProperty.Syntax;
                        chkMultiValued.Checked = iadsProperty.MultiValued;
                        // The SQL type is chosen in order. objectGUID and distinguishedName get
                        // fixed types. Any other multi-valued attribute gets nvarchar(max), so
                        // "member" with syntax DN gets nvarchar(max) rather than nvarchar(500).
                        // Everything else goes through ADSyntaxToSQLType.
                        switch (propertyName)
                        {
                            case "objectGUID":
                                lblPropertySQLType.Text = "uniqueidentifier";
                                break;
                            case "distinguishedName":
                                lblPropertySQLType.Text = "nvarchar(500)";
                                break;
                            default:
                                if(iadsProperty.MultiValued)
                                {
                                    lblPropertySQLType.Text = "nvarchar(max)";
                                    break;
                                }
                                lblPropertySQLType.Text = ADSyntaxToSQLType(iadsProperty.Syntax);
                                break;
                        }
                    }
                }
                //select if property is besides the pre-selected list
                chkbSelect.Checked = this.hProperties.ContainsKey(propertyName);
                //disable and select pre-required properties
                if (propertyName == "distinguishedName" ||
                    propertyName == "givenName" ||
                    propertyName == "objectGUID" ||
                    propertyName == "sAMAccountName" ||
                    propertyName == "sn" ||
                    propertyName == "whenChanged" ||
                    propertyName == "objectSid" ||
                    propertyName == "tokenGroups")
                {
                    // These eight required attributes are always checked and cannot be unchecked,
                    // which overrides the hProperties result set just above.
                    lblPropertyName.Enabled = false;
                    lblPropertySQLType.Enabled = false;
                    chkbSelect.Enabled = false;
                    chkbSelect.Checked = true;
                }
            }
        }
    }
}
