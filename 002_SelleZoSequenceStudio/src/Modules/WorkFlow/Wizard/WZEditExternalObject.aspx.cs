/*
 * Adds, updates or deletes one external object of a workflow, which is either a database object or
 * a file under the site's Shared Resources folder. The fldid query value picks the mode: the empty
 * GUID means add, any other value loads that object for update. On the first load LoadEditTbl
 * fills the form, sets the button text to Add or Update, and attaches client handlers that call
 * UpdateProperties before any postback. btnUpdate_Click checks that the named database object or
 * file exists and then adds or updates the definition through AdministrationService. Every path
 * that succeeds redirects back to the WZExternalObjects list.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    #region
    using SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ExternalObjectsManagment;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Deployment;
    using System.Text;
    using System;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    #endregion

    public class WZEditExternalObject : BaseExternalObjectsPage
    {
        /// <summary>
        /// The object being edited; Guid.Empty means a new object is being added.
        /// </summary>
        private Guid id;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ExternalObjectPage;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            WorkflowId = new Guid(Request["workflowId"]);

            // Emits workflowId and the application root as global script variables for the page's
            // client script.
            StringBuilder javascript = new StringBuilder(string.Empty);
            javascript.Append("<script type=\"text/javascript\">\n<!--\n\t");
            javascript.AppendFormat("var workflowId = \"{0}\";\n", WorkflowId);
            javascript.AppendFormat("var relativePath = \"{0}\";\n", ResolveUrl("~"));
            javascript.Append("//-->\n</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", javascript.ToString());

            // Read on every request, because the update and delete handlers on postback rely on it
            // too.
            id = new Guid(Request["fldid"]);

            LoadEditTbl();
        }

        private void LoadEditTbl()
        {
            Button btnDelete = ExternalObjectPage.FindControl<Button>("btnDelete");
            Button btnUpdate = ExternalObjectPage.FindControl<Button>("btnUpdate");
            DropDownList cmbObjectType = ExternalObjectPage.FindControl<DropDownList>("cmbObjectType");
            Button browseButton = ExternalObjectPage.FindControl<Button>("btnBrowse");
            TextBox txtName = ExternalObjectPage.FindControl<TextBox>("txtName");
            HiddenField txtPath = ExternalObjectPage.FindControl<HiddenField>("txtPath");
            TextBox txtDescription = ExternalObjectPage.FindControl<TextBox>("txtDescription");

            this.RegisterControlOnClient(cmbObjectType);
            this.RegisterControlOnClient(browseButton);
            this.RegisterControlOnClient(txtName);
            this.RegisterControlOnClient(txtPath);

            if (!this.Page.IsPostBack)
            {
                // The number passed to UpdateProperties tells the client function the action: -1
                // delete, 0 add, 1 update; a false result cancels the postback.
                btnDelete.Attributes["onclick"] = "if (!UpdateProperties(-1)) return false;";

                if (id != Guid.Empty)
                {
                    DeploymentExternalObject eoObject = DeploymentExternalObject.GetDeploymentExternalObject(this.DefinitionService.DataManager, id);
                    try
                    {
                        // The enum value is used as the list index, so the item order in
                        // cmbObjectType must match ExternalObjectType; the type is locked and
                        // Browse is enabled only for files.
                        cmbObjectType.SelectedIndex = (int)eoObject.ExternalObjectType;
                        cmbObjectType.Enabled = false;
                        browseButton.Enabled = eoObject.ExternalObjectType == ExternalObjectType.File;
                        txtName.Text = eoObject.Name;
                        txtPath.Value = eoObject.Path;
                        txtDescription.Text = eoObject.Description;
                        btnUpdate.Text = "Update";
                        btnUpdate.Attributes["onclick"] = "if (!UpdateProperties(1)) return false;";
                        ExternalObjectPage.Title = "Update External Object";
                    }
                    catch (Exception ex)
                    {
                        Response.Write(ex.Message);
                        Response.End();
                    }

                }
                else
                {
                    int type;
                    // TryParse leaves type at 0 when the query value is missing or not a number,
                    // so the first list item is chosen; for example type=1 selects the second
                    // item.
                    int.TryParse(this.Request["type"], out type);
                    cmbObjectType.SelectedIndex = type;
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                    cmbObjectType.Attributes["onchange"] = "return ChangeProprety(event)";
                    btnUpdate.Attributes["onclick"] = "if (!UpdateProperties(0)) return false;";
                    ExternalObjectPage.Title = "Add External Object";
                }
            }
        }

        protected void btnUpdate_Click(object sender, System.EventArgs e)
        {
            Button btnUpdate = ExternalObjectPage.FindControl<Button>("btnUpdate");
            DropDownList cmbObjectType = ExternalObjectPage.FindControl<DropDownList>("cmbObjectType");
            TextBox txtName = ExternalObjectPage.FindControl<TextBox>("txtName");
            HiddenField txtPath = ExternalObjectPage.FindControl<HiddenField>("txtPath");
            TextBox txtDescription = ExternalObjectPage.FindControl<TextBox>("txtDescription");

            string sql = "";
            bool objectIdsDB = false;
            bool fileExist = false;
            var exist = false;
            // Single quotes are doubled in the name and description, and these doubled values are
            // the ones stored and compared below.
            string filename = txtName.Text.Replace("'", "''");
            string description = txtDescription.Text.Replace("'", "''");
            string path = txtPath.Value;

            try
            {
                // Value "0" means a database object: it counts rows in sysobjects with that name,
                // so any count above 0 counts as found.
                if (cmbObjectType.SelectedValue == "0")
                {
                    sql = "select count(*) from sysobjects where name='" + txtName.Text.Trim().Replace("'", "''") + "'";
                    object countDB = Util.GetDataScalar(sql);
                    objectIdsDB = int.Parse(countDB.ToString()) > 0;
                }

                if (cmbObjectType.SelectedValue == "1")
                {
                    // For value "1" the posted path is appended to the Shared Resources folder and
                    // normalized; the file counts only if it resolves inside that folder and
                    // exists.
                    string rootPath = Server.MapPath("~/Shared Resources");
                    string fullPath = System.IO.Path.GetFullPath(rootPath + txtPath.Value);
                    fileExist = IsInsideFolder(rootPath, fullPath) && new System.IO.FileInfo(fullPath).Exists;
                }

                if (objectIdsDB || fileExist)
                {
                    // The mode is read back from the button text that LoadEditTbl set to "Update"
                    // or "Add".
                    if (btnUpdate.Text == "Update")
                    {
                        DeploymentExternalObject eObject = DeploymentExternalObject.GetDeploymentExternalObject(this.DefinitionService.DataManager, id);
                        eObject.Name = filename;
                        eObject.Description = description;
                        eObject.Path = path;
                        UpdateSystemDefinitionObject(eObject);
                        Response.Redirect("WZExternalObjects.aspx?workflowId=" + WorkflowId);
                    }
                    else
                    {
                        // exist is true when no object of this workflow already has the same name
                        // and path, ignoring case; only then is a new object added.
                        exist = !DeploymentExternalObject.GetDeploymentExternalObjects(this.DefinitionService.DataManager, WorkflowId)
                                    .Any((d) => d.Name.Equals(filename, StringComparison.OrdinalIgnoreCase) &&
                                                d.Path.Equals(path, StringComparison.OrdinalIgnoreCase));
                        if (exist)
                        {
                            // The list value is parsed to an int, narrowed to a byte and cast to
                            // the enum, for example "1" gives the value 1 of ExternalObjectType.
                            DeploymentExternalObject eObject = new DeploymentExternalObject(Guid.NewGuid(), this.WorkflowId, (ExternalObjectType)(byte)int.Parse(cmbObjectType.SelectedValue), filename, description, path);
                            AddSystemDefinitionObject(eObject);
                            Response.Redirect("WZExternalObjects.aspx?workflowId=" + WorkflowId);
                        }
                        else
                        {
                            var uiService = this.GetService<IUIService>();
                            uiService.ShowError("The object name already exist in the database. Please select only new object names.");
                        }
                    }
                }
                else
                {
                    var uiService = this.GetService<IUIService>();

                    if (cmbObjectType.SelectedValue == "0")
                    {
                        uiService.ShowError("The object does not exist in the database. Please add only valid database objects.");
                    }
                    else
                    {
                        uiService.ShowError("The file does not valid. Please add files only from site directory.");
                    }

                    // When the database object or file is not found, name and path are cleared so
                    // the user must choose again.
                    txtName.Text = string.Empty;
                    txtPath.Value = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
                Response.End();
            }
        }

        protected void btnDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Deletes the definition whose id came from fldid, then returns to the list.
                DeleteSystemDefinitionObject(this.id);
                Response.Redirect("WZExternalObjects.aspx?workflowId=" + WorkflowId);
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
                Response.End();
            }
        }

        private static bool IsInsideFolder(string rootPath, string fullPath)
        {
            // Trailing separators are trimmed and exactly one is added, so a sibling such as
            // "Shared ResourcesOld\a.txt" does not match "Shared Resources\"; the comparison
            // ignores case.
            string root = System.IO.Path.GetFullPath(rootPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // fullPath must already be normalized by GetFullPath, so ".." segments have been
            // resolved before this prefix test.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These three helpers store the definition in the system definitions table identified by
        /// TableDataSourceGuid.
        /// </summary>
        internal void AddSystemDefinitionObject(DeploymentExternalObject definition)
        {
            this.AdministrationService.AddSystemDefinition(definition, DeploymentExternalObject.TableDataSourceGuid);
        }

        internal void UpdateSystemDefinitionObject(DeploymentExternalObject definition)
        {
            this.AdministrationService.UpdateSystemDefinition(definition, DeploymentExternalObject.TableDataSourceGuid);
        }

        internal void DeleteSystemDefinitionObject(Guid definitionId)
        {
            this.AdministrationService.DeleteSystemDefinition(definitionId, DeploymentExternalObject.TableDataSourceGuid);
        }

        protected void btnClose_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("WZExternalObjects.aspx?workflowId=" + this.WorkflowId);
        }
    }
}
