/*
 * Lists the access-control roles of one module for one component in a grid, taking both from the
 * query string. GetRoles reads each role through the role manager and flattens it into a RoleItem
 * holding its name, its allowed and denied actions for the component as text, and a system flag.
 * OnPreRender binds these rows with system roles first. For each bound row, the item handler hides
 * edit and delete on system roles and wires the other roles to the update page and to a delete
 * confirmation. Deletes go back through the role manager, and export writes the grid to CSV
 * without its action columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AccessControlRoles : AdministrationPage
	{
		/// <summary>
		/// Names of the grid's action columns; the row handler and the export handler both find
		/// columns by these names, so they must match the grid's column names.
		/// </summary>
		private const string DeleteColumn = "Delete";
		private const string EditColumn = "Edit";
		private const string DuplicateColumn = "Duplicate";

		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl mainContainer;
		protected SelleZo.Rad.Web.UI.RadScriptManager RadScriptManager1;
		protected System.Web.UI.WebControls.Button exportButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl gridTitle;
		protected System.Web.UI.WebControls.Label tableNameLabel;
		protected System.Web.UI.WebControls.Image exportImage;
		protected SelleZo.Rad.Web.UI.RadGrid rolesTableGridView;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button addButton;
		protected System.Web.UI.WebControls.HiddenField exportSetting;
		protected System.Web.UI.WebControls.Panel exportSettingsDialog;
		protected System.Web.UI.WebControls.RadioButtonList exportOptions;

		/// <summary>
		/// One grid row. The id is fixed at construction, and the delete handler reads it back as
		/// the row's "UniqueId" data key.
		/// </summary>
		private class RoleItem
		{
			private Guid uniqueId = Guid.Empty;

			public RoleItem(Guid id)
			{
				uniqueId = id;
			}
			
			public Guid UniqueId
			{
				get { return uniqueId; }
			}

			public string Name { get; set; }
			
			public string Allowed { get; set; }

			public string Denied { get; set; }

			public bool IsSystem { get; set; }
		}

		#region Properties

		/// <summary>
		/// Parsed again from the query string on every read. The parse result is ignored, and
		/// OnPreRender treats Guid.Empty as no module.
		/// </summary>
		protected virtual Guid ModuleId
		{
			get 
			{
				Guid moduleId;
				Sequence.Utility.GuidUtil.TryParse(Request.QueryString["ModuleId"],out moduleId);
				return moduleId; 
			}
		}

		protected virtual string ComponentName
		{
			get { return Request.QueryString["ComponentName"]; }
		}

		protected virtual string TitleTable
		{
			// The resource key is a fixed prefix plus the module id as 32 uppercase hex digits
			// with no hyphens ("N" format), so each module needs its own title entry.
			get { return Resources.RsTableNames.ResourceManager.GetString("SecuriryRoles" + ModuleId.ToString("N").ToUpper()); }
		}

		#endregion

		protected override void InitializeCulture()
		{
			// The culture is fixed to en-GB whatever the browser asks for.
			Page.Culture = "en-GB";
			Page.UICulture = "en-GB";
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Export scope choices: "1" exports all pages and "0" only the current page.
			// OnExportButtonClick compares exportSetting against "0".
			exportOptions.Items.Add(new System.Web.UI.WebControls.ListItem(Resources.RsText.All, "1"));
			exportOptions.Items.Add(new System.Web.UI.WebControls.ListItem(Resources.RsText.CurrentPage, "0"));
			exportOptions.Items[0].Selected = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The grid is rebound in PreRender on every request, after the delete handler has run,
			// so a deleted role no longer shows. Ordering by !IsSystem puts system roles first,
			// because false sorts before true, and then orders by name.
			rolesTableGridView.DataSource = GetRoles().OrderBy(s=>!s.IsSystem).ThenBy(r=>r.Name);
			rolesTableGridView.DataBind();

			if (ModuleId != Guid.Empty)
			{
				tableNameLabel.Text = this.TitleTable;
			}

			exportImage.ToolTip = Resources.RsButtons.Export;
			exportImage.Attributes["onclick"] = "onExportClicking();";
			
			exportSettingsDialog.Attributes.Add("title", Resources.RsText.ExportSettings);

			addButton.FindControl<System.Web.UI.WebControls.Label>("addNewRecordLabel").Text = Resources.RsText.AddSecurityRole;
			// The add link passes on the module and component, so the add page works on the same
			// role set.
			addButton.NavigateUrl = String.Format("{0}?IsNew=1&moduleId={1}&ComponentName={2}", "AddAccessControlRole.aspx", ModuleId, ComponentName);

			this.RegisterControlOnClient(rolesTableGridView);
			this.RegisterControlOnClient(exportSetting);
			this.RegisterControlOnClient(exportOptions);
			this.RegisterControlOnClient(exportButton);

			StringBuilder scriptBuilder = new StringBuilder();

			// The localized captions are exposed to the client as global script variables and
			// registered once under the key "registerJS".
			scriptBuilder.AppendFormat("var exportText=\"{0}\";\n", Resources.RsButtons.Export);
			scriptBuilder.AppendFormat("var cancelText=\"{0}\";\n", Resources.RsButtons.Cancel);

			System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "registerJS", scriptBuilder.ToString(), true);

			base.OnPreRender(e);
		}

		protected void OnLookUpTableGridViewItemDataBound(object sender, Rad.Web.UI.GridItemEventArgs e)
		{
			// Only data rows are handled; header, footer and other item types are skipped.
			if (e.Item.ItemType == Rad.Web.UI.GridItemType.AlternatingItem || e.Item.ItemType == Rad.Web.UI.GridItemType.Item)
			{
				Rad.Web.UI.GridDataItem item = (Rad.Web.UI.GridDataItem)e.Item;
				RoleItem role = item.DataItem as RoleItem;
				if (role != null)
				{
					// System roles cannot be edited or deleted from the grid, so both buttons are
					// hidden.
					if (role.IsSystem)
					{
						System.Web.UI.WebControls.ImageButton imageButton = item[DeleteColumn].Controls[0] as System.Web.UI.WebControls.ImageButton;
						if (imageButton != null)
						{
							imageButton.Visible = false;
						}

						System.Web.UI.WebControls.ImageButton imageButtonEdit = item[EditColumn].Controls[0] as System.Web.UI.WebControls.ImageButton;
						if (imageButtonEdit != null)
						{
							imageButtonEdit.Visible = false;
						}
					}
					else
					{
						item[EditColumn].ToolTip = Resources.RsButtons.Edit;
						System.Web.UI.WebControls.ImageButton imageButtonEdit = item[EditColumn].Controls[0] as System.Web.UI.WebControls.ImageButton;
						// Edit navigates in the same window to the update page and appends the
						// row's data keys from CreateQueryStringIds; "return false" stops the
						// postback. ComponentName is URL-encoded and then JS-encoded because it
						// sits inside a script string literal.
						imageButtonEdit.OnClientClick = String.Format("window.open(\"{0}?moduleId={1}&ComponentName={2}&{3}\",\"_self\"); return false;", "UpdateAccessControlRole.aspx", ModuleId, System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.UrlEncode(ComponentName)), System.Web.HttpUtility.JavaScriptStringEncode(CreateQueryStringIds(item)));

						System.Web.UI.WebControls.ImageButton imageButton = item[DeleteColumn].Controls[0] as System.Web.UI.WebControls.ImageButton;
						imageButton.ToolTip = Resources.RsButtons.Delete;
						if (imageButton != null)
						{
							string componentName = role.Name;
							Guid roleId = role.UniqueId;
							// The confirm text is a per-module format in which {0} is the role
							// name and {1} the related-workflow count. If the user cancels,
							// confirm returns false and the delete postback does not happen.
							int countWorkflowRelated = GetCountWorkflowRelatedRole(roleId);
							string formatMessage = Resources.RsAlerts.ResourceManager.GetString("ApproveDeleteSecuriryRole" + ModuleId.ToString("N").ToUpper());
							imageButton.OnClientClick = "return confirm('" + System.Web.HttpUtility.JavaScriptStringEncode(string.Format(formatMessage, componentName, countWorkflowRelated)) + "');";

						}
					}
				}
			}
		}

		protected void OnExportButtonClick(object sender, EventArgs e)
		{
			// "0" means current page only: IgnorePaging stays false and paging stays on. Any other
			// value, including empty, exports every row.
			rolesTableGridView.ExportSettings.IgnorePaging = exportSetting.Value == "0"?false:true;
			rolesTableGridView.ExportSettings.FileName = "AccessControlRoles";

			rolesTableGridView.MasterTableView.AllowPaging = exportSetting.Value == "0";

			// The action columns are hidden so the CSV holds only data columns.
			rolesTableGridView.MasterTableView.GetColumn(EditColumn).Visible = false;
			rolesTableGridView.MasterTableView.GetColumn(DeleteColumn).Visible = false;
			rolesTableGridView.MasterTableView.GetColumn(DuplicateColumn).Visible = false;
			
			rolesTableGridView.MasterTableView.ExportToCSV();
		}

		protected void OnLookUpTableGridViewItemCommand(object sender, Rad.Web.UI.GridCommandEventArgs e)
		{
		}

		protected void OnLookUpTableGridViewDeleteCommand(object sender, Rad.Web.UI.GridCommandEventArgs e)
		{
			var accessControlMgr = Engine.GetService<Security.AccessControl.IAccessControlService>();
			var roleManager = accessControlMgr.GetRoleManager(ModuleId);

			// The role is found by the row's UniqueId data key. If no role matches, nothing is
			// deleted.
			var roleId = (Guid)((Rad.Web.UI.GridEditableItem)e.Item).GetDataKeyValue("UniqueId");
			var role = roleManager.Roles.FirstOrDefault(r => r.Id == roleId);

			if (role != null)
			{
				// The role is removed by name, and AcceptChanges commits the removal.
				roleManager.Roles.Delete(role.Name);
				roleManager.AcceptChanges();
			}

		}

		private int GetCountWorkflowRelatedRole(Guid roleId)
		{
			int countWorkflowRelatedRole = 0;

			return countWorkflowRelatedRole;
		}

		/// <summary>
		/// Builds "key=value" pairs from every data key of the master table, with values
		/// URL-encoded, and joins them with "&amp;". For example, a single UniqueId key gives
		/// "UniqueId=&lt;guid&gt;", which UpdateAccessControlRole reads as its RoleId.
		/// </summary>
		private string CreateQueryStringIds(Rad.Web.UI.GridDataItem item)
		{
			List<string> keys = new List<string>();
			
			foreach (var key in rolesTableGridView.MasterTableView.DataKeyNames)
			{
				keys.Add(String.Format("{0}={1}", key, SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(((Rad.Web.UI.GridEditableItem)item).GetDataKeyValue(key).ToString())));
			}

			return String.Join("&", keys.ToArray());
		}

		private List<RoleItem> GetRoles()
		{			
			List<RoleItem> returnedList = new List<RoleItem>();

			var accessControlMgr = Engine.GetService<Security.AccessControl.IAccessControlService>();
			var roleManager = accessControlMgr.GetRoleManager(ModuleId);

			foreach(var role in roleManager.Roles)
			{
				
				// Each role's rule set is indexed by ComponentName. Its allowed and denied action
				// collections are shown as their ToString text.
				var ruleSet = role.RuleSet[ComponentName];
				RoleItem item = new RoleItem(role.Id);
				item.Name = role.Name;
				item.Allowed = ruleSet.AllowedActions.ToString();
				item.Denied = ruleSet.DeniedActions.ToString();
				item.IsSystem = role.IsSystem;
				returnedList.Add(item);
			}

			return returnedList;
		}

	}
}
