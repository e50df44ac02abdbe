/*
 * Shows the contents of a deployment package as a check-box tree and records which objects to
 * import. BindTreeView reads the package's object list as XML, stores it in view state and binds
 * it. The data-bound handler derives each node's check state from its remove attribute, and the
 * check-changed handler writes changes back into that stored XML, which GetImportXml returns. The
 * import flags and the bulk select helpers read or set node check states through text-based paths.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class ObjectsTreeCtrl
		: SequenceUserControl
	{
		private string versionFileName;
		/// <summary>
		/// Per-request cache of the XML parsed from view state; it is cleared on each rebind so the
		/// new data is reparsed.
		/// </summary>
		private XmlDocument dataSourceXml;

		protected void Page_Load(object sender, EventArgs e)
		{
			treeDeploymentElements.Attributes.Add("onclick", "OnCheckBoxCheckChanged(event)");
			RegisterJavascriptVariables();
		}

		public string VersionFileName { get { return this.versionFileName; } set { this.versionFileName = value; } }

		public TreeNodeCollection CheckedNodes
		{
			get
			{
				return treeDeploymentElements.CheckedNodes;
			}
		}

		public bool Enabled
		{
			get
			{
				return treeDeploymentElements.Enabled;
			}
			set
			{
				treeDeploymentElements.Enabled = value;
			}
		}

		public bool ImportPermissions
		{
			get
			{
				bool result = false;

				// For example, the segment "WorkflowPermissions (Permissions)" matches a node
				// whose type attribute is WorkflowPermissions and whose name attribute is
				// Permissions.
				TreeNode permissionsNode = this.treeDeploymentElements.FindNode("ObjectsList/WorkflowPermissions/WorkflowPermissions (Permissions)");
				TreeNode roleAssignmentsNode = this.treeDeploymentElements.FindNode("ObjectsList/RoleAssignments/RoleAssignments (RoleAssignments)");

				TreeNode workflowElements = this.treeDeploymentElements.FindNode("ObjectsList/WorkflowElements");

				// The sharing check applies only when the checked WorkflowElements node holds
				// exactly one child, and that child has children of its own.
				if (workflowElements != null && workflowElements.Checked && workflowElements.ChildNodes.Count == 1)
				{
					if (workflowElements.ChildNodes[0].ChildNodes.Count > 0)
					{
						TreeNode rootNode = workflowElements.ChildNodes[0];
						TreeNode activitiesNode = null;

						for (int i = 0; i < rootNode.ChildNodes.Count && activitiesNode == null; i++)
						{
							if (rootNode.ChildNodes[i].Text == "Activities")
							{
								activitiesNode = rootNode.ChildNodes[i];
							}
						}

						if (activitiesNode != null && activitiesNode.Checked)
						{
							// Stops at the first child that is checked and whose value is the
							// sharing activity's type id; children whose value is not a Guid are
							// skipped.
							for (int i = 0; i < activitiesNode.ChildNodes.Count && result == false; i++)
							{
								TreeNode node = activitiesNode.ChildNodes[i];
								Guid id;
								if (!string.IsNullOrEmpty(node.Value)
									&& Guid.TryParse(node.Value, out id))
								{
									result = id == WfUtil.GetActivityTypeId<SharingActivity>() && node.Checked;
								}
							}
						}
					}
				}

				// Permissions are imported if the permissions node or the role-assignment node is
				// checked, or if a checked sharing activity was found above.
				return (permissionsNode != null && permissionsNode.Checked) || (roleAssignmentsNode != null && roleAssignmentsNode.Checked) | result;
			}
		}

		public bool ImportJobs
		{
			get
			{
				TreeNode jobsNode = this.treeDeploymentElements.FindNode("ObjectsList/Jobs/Jobs (Jobs)");
				return jobsNode != null ? jobsNode.Checked : false;
			}
		}

		public void BindTreeView(string fileName)
		{
			var xDoc = this.CreateDeploymentXml(fileName);
			this.BindTreeViewDoc(xDoc);
		}

		private void BindTreeViewDoc(XmlDocument xDoc)
		{
			// The tick count gives the data source a fresh ID on each bind.
			var xmlDataSource = new XmlDataSource
				{
					ID = DateTime.Now.Ticks.ToString(),
					Data = xDoc.OuterXml
				};

			dataSourceXml = null;
			// An empty document, such as the one returned after a load failure, stores null, so
			// GetImportXml then returns null.
			this.ViewState["dataSource"] = xDoc.DocumentElement != null ? xDoc.OuterXml : null;

			treeDeploymentElements.DataSource = xmlDataSource;
			treeDeploymentElements.DataBind();
		}

		private XmlDocument CreateDeploymentXml(string fileName)
		{
			try
			{
				var objectsListXml = this.GetService<IDeploymentService>().GetObjectsListFromPackage(fileName, ImportType.Import);
				var xDoc = new XmlDocument();

				using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(objectsListXml)))
				{
					xDoc.Load(reader);
				}
				
				// Every element with id Permissions that has a remove attribute is set to remove
				// True, so it binds unchecked.
				foreach (XmlNode node in xDoc.SelectNodes("//*[@id = 'Permissions']"))
				{
					if (node.Attributes["remove"] != null)
					{
						node.Attributes["remove"].Value = bool.TrueString;
					}
				}

				return xDoc;
			}
			catch (Exception ex)
			{
				// Any failure from the service or the parse is logged, and an empty document is
				// returned instead of throwing.
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				return new XmlDocument();
			}
		}

		protected void treeDeploymentElements_TreeNodeDataBound(object sender, TreeNodeEventArgs e)
		{
			var xmlNode = (XmlNode)e.Node.DataItem;

			// WorkflowPermissions nodes start unchecked. Otherwise a remove attribute decides, and
			// the node is checked only when that attribute is exactly "False"; nodes without the
			// attribute are checked.
			if ((xmlNode.Attributes["name"] != null && xmlNode.Attributes["name"].Value == "WorkflowPermissions") ||
				(xmlNode.Attributes["type"] != null && xmlNode.Attributes["type"].Value == "WorkflowPermissions"))
			{
				e.Node.Checked = false;
			}
			else if (xmlNode.Attributes["remove"] != null)
			{
				e.Node.Checked = xmlNode.Attributes["remove"].Value == bool.FalseString;
			}
			else
			{
				e.Node.Checked = true;
			}

			// The root ObjectsList node keeps the text and value it was bound with.
			if (xmlNode.Name != "ObjectsList")
			{
				if (xmlNode.Attributes["type"] != null)
				{
					// For example, type Jobs and name Jobs give the text "Jobs (Jobs)".
					e.Node.Text = String.Format("{0} ({1})", xmlNode.Attributes["type"].Value, xmlNode.Attributes["name"].Value);
				}
				else if (xmlNode.Attributes["name"] != null)
				{
					e.Node.Text = xmlNode.Attributes["name"].Value;
				}
				else
				{
					e.Node.Text = xmlNode.LocalName;
				}

				if (xmlNode.Attributes["typeId"] != null)
				{
					e.Node.Value = xmlNode.Attributes["typeId"].Value;
				}
				else
				{
					// The value path of a node is its texts' path (FindNode), whatever value the
					// binding gave it.
					e.Node.Value = e.Node.Text;
				}

				// Nodes act only as check boxes; clicking the text triggers no select action.
				e.Node.SelectAction = TreeNodeSelectAction.None;
			}
		}

		public XmlDocument GetImportXml()
		{
			// Parses the stored XML at most once per request; it carries the remove flags updated
			// by TreeNodeCheckChanged.
			if (this.dataSourceXml == null && this.ViewState["dataSource"] != null)
			{
				this.dataSourceXml = new XmlDocument();

				using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.ViewState["dataSource"].ToString())))
				{
					this.dataSourceXml.Load(reader);
				}
			}

			return this.dataSourceXml;
		}

		protected void treeDeploymentElements_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
		{
			if (this.dataSourceXml == null && this.ViewState["dataSource"] != null)
			{
				this.dataSourceXml = new XmlDocument();

				using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.ViewState["dataSource"].ToString())))
				{
					this.dataSourceXml.Load(reader);
				}
			}

			if (this.dataSourceXml != null)
			{
				// The node's data path is an XPath into the bound XML, used here to find the same
				// element in the stored copy.
				var dataPath = e.Node.DataPath;
				var datanode = this.dataSourceXml.SelectSingleNode(dataPath);

				if (datanode != null && datanode.Attributes["remove"] != null)
				{
					// This is the inverse of the binding rule: unchecking stores "True" and
					// checking stores "False". Only elements that already have a remove attribute
					// are updated.
					datanode.Attributes["remove"].Value = (!e.Node.Checked).ToString();
					this.ViewState["dataSource"] = this.dataSourceXml.OuterXml;
				}
			}
		}

		/// <summary>
		/// Recursively finds nodes with the text Data. Checking marks the Data node and its
		/// Incremental Only child and unchecks its other children. Unchecking leaves Data as it is,
		/// unchecks Incremental Only and checks the rest. Data nodes are not searched further.
		/// </summary>
		public void SelectAllUTCMBDataOption(bool check, TreeNodeCollection nodes)
		{
			if (nodes == null)
			{
				nodes = treeDeploymentElements.Nodes;
			}

			foreach (TreeNode tn in nodes)
			{
				if (tn.Text == "Data")
				{
					if (check)
					{
						tn.Checked = check;
					}

					foreach (TreeNode childtn in tn.ChildNodes)
					{
						if (childtn.Text == "Incremental Only")
						{
							childtn.Checked = check;
						}
						else
						{
							childtn.Checked = !check;
						}
					}
				}
				else
				{
					SelectAllUTCMBDataOption(check, tn.ChildNodes);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern for nodes whose text starts with "File (", setting the Keep
		/// Existing File child opposite to its siblings.
		/// </summary>
		public void SelectAllExternalFiles(bool check, TreeNodeCollection nodes)
		{
			if (nodes == null)
			{
				nodes = treeDeploymentElements.Nodes;
			}

			foreach (TreeNode tn in nodes)
			{
				if (tn.Text.StartsWith("File ("))
				{
					if (check)
					{
						tn.Checked = check;
					}

					foreach (TreeNode childtn in tn.ChildNodes)
					{
						if (childtn.Text == "Keep Existing File")
						{
							childtn.Checked = check;
						}
						else
						{
							childtn.Checked = !check;
						}
					}
				}
				else
				{
					SelectAllExternalFiles(check, tn.ChildNodes);
				}
			}
		}

		public void HideWorkflowElements()
		{
			treeDeploymentElements.Nodes[0].ChildNodes.Remove(treeDeploymentElements.FindNode("ObjectsList/WorkflowElements"));
		}

		private void RegisterJavascriptVariables()
		{
			// The localized strings are emitted as global script variables only on the first load;
			// the tree script include is registered on every request.
			if (!IsPostBack)
			{
				var script = new StringBuilder();
				script.Append("<script type=\"text/javascript\">\n<!--\n\t");
				script.AppendFormat("var overwrite = \"{0}\";\n\t", DesignRs.Overwrite);
				script.AppendFormat("var incrementalOnly = \"{0}\";\n", DesignRs.IncrementalOnly);
				script.AppendFormat("var keepExistingFile = \"{0}\";\n\t", DesignRs.KeepExistingFile);
				script.AppendFormat("var overwriteExistingFile = \"{0}\";\n", DesignRs.OverwiteExistingFile);
				script.Append("//-->\n</script>\n");
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "RegisterJavascriptVariables_Tree", script.ToString(), false);
			}

			ScriptManager.RegisterClientScriptInclude(this, GetType(), "JSTreeview", "JSTreeview.js");
		}

		protected void cmbUTCMBs_SelectedIndexChanged(object sender, Rad.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// The value "1" selects incremental-only for all data nodes; any other value selects
			// the other options.
			SelectAllUTCMBDataOption(cmbUTCMBs.SelectedValue == "1", null);
		}

		protected void cmbExtrenalFiles_SelectedIndexChanged(object sender, Rad.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
		{
			SelectAllExternalFiles(cmbExtrenalFiles.SelectedValue == "1", null);
		}
	}
}
