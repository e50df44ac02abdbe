/*
 * Shows the objects of a data stream package as a checkbox tree so the user can choose which of
 * them to import. BindTreeView gets the package's objects list as XML from the deployment service
 * and binds it through an XmlDataSource. It also keeps the XML text in ViewState, which later
 * requests use instead of the package. Unchecking a node sets the matching element's remove
 * attribute in that ViewState copy, and GetImportXml returns the edited document. The combo box
 * switches every Data option between Incremental Only and the other choices.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Linq;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Xml;
	using System.Text;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Administration;
	using SelleZo.Sequence.Controls;
	using SelleZo.Sequence.Dashboards.Runtime;
	using SelleZo.Sequence.Dashboards;
	using SelleZo.Sequence.Designer.Utility;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Flowcharting;
	using SelleZo.Sequence.Monitoring.Runtime;
	using SelleZo.Sequence.Web.UI.WebControls;
	using SelleZo.Utility;
	using SelleZo.Sequence.Deployment;
	using SelleZo.IO;
	using System.IO;
	using SelleZo.Sequence.DynamicCode.Runtime;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Forms.Runtime;
	using SelleZo.Sequence.Localization.Runtime;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Deployment.Analytics;
	using SelleZo.Sequence.DataStreams.Runtime;
	using SelleZo.Sequence.DataStreams;
	/// <summary>
	/// 	DataStreamObjectsTreeCtrl.
	/// </summary>
	public class DataStreamObjectsTreeCtrl : SequenceUserControl
	{
		protected TreeView treeDeploymentElements;
		protected RadComboBox cmbUTCMBs;

		private string versionFileName;
		private XmlDocument dataSourceXml;

		protected void Page_Load(object sender, EventArgs e)
		{
			// A client onclick handler on the tree reacts to checkbox clicks in the browser; the
			// handler comes from the script include registered below.
			treeDeploymentElements.Attributes.Add("onclick", "OnCheckBoxCheckChanged(event)");
			RegisterJavascriptVariables();
		}

		public string VersionFileName
		{
			get
			{
				return versionFileName;
			}
			set
			{
				versionFileName = value;
			}
		}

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

		/// <summary>
		/// Binds the treeview to the given XML file name.
		/// </summary>
		/// <param name="fileName">Name of the xml deployment definition file.</param>
		public void BindTreeView(string fileName)
		{
			XmlDocument xDoc = CreateDeploymentXml(fileName);
			BindTreeViewDoc(xDoc);
		}

		private void BindTreeViewDoc(XmlDocument xDoc)
		{
			XmlDataSource xSource = new XmlDataSource();
			// The data source's ID comes from the current tick count.
			xSource.ID = DateTime.Now.Ticks.ToString();
			xSource.Data = xDoc.OuterXml;
			// The cached document is cleared so GetImportXml and the check handler reload the
			// newly bound XML from ViewState.
			dataSourceXml = null;
			// When CreateDeploymentXml failed and returned an empty document, null is stored, so
			// GetImportXml then returns null.
			this.ViewState["dataSource"] = xDoc.DocumentElement != null ? xDoc.OuterXml : null;
			treeDeploymentElements.DataSource = xSource;
			treeDeploymentElements.DataBind();
		}

		private XmlDocument CreateDeploymentXml(string fileName)
		{
			try
			{
				// The service returns XML text, not a file path, so the string is read through a
				// StringReader.
				string xmlFileName = GetService<IDataStreamDeploymentService>().GetObjectsListFromPackage(fileName, DataStreamImportType.RestoreFrom);
				var retVal = new XmlDocument();
                using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xmlFileName)))
				{
					retVal.Load(reader);
				}

				return retVal;
			}
			catch (Exception ex)
			{
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				// The error is logged and an empty document is returned, which leaves the tree
				// with no nodes.
				return new XmlDocument();
			}
		}
		/// <summary>
		/// Handles the TreeNodeDataBound event of the treeDeploymentElements control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.TreeNodeEventArgs"/> instance containing the event data.</param>
		protected void treeDeploymentElements_TreeNodeDataBound(object sender, TreeNodeEventArgs e)
		{
			var xml = (XmlNode)e.Node.DataItem;
			// A node whose element has no remove attribute starts checked; otherwise it is checked
			// only when the attribute equals "False", so remove="True" starts unchecked.
			if (xml.Attributes["remove"] == null)
			{
				e.Node.Checked = true;
			}
			else
			{
				e.Node.Checked = xml.Attributes["remove"].Value == bool.FalseString;
			}
			// The root ObjectsList node keeps its default text and select action.
			if (xml.Name != "ObjectsList")
			{
				if (xml.Attributes["type"] != null)
				{
					// With both attributes, type="Table" and name="Orders" would show as "Table
					// (Orders)".
					e.Node.Text = string.Format("{0} ({1})", xml.Attributes["type"].Value, xml.Attributes["name"].Value);
				}
				else if (xml.Attributes["name"] != null)
				{
					e.Node.Text = xml.Attributes["name"].Value;
				}
				else
				{
					e.Node.Text = xml.LocalName;
				}
				// Node labels are made non-selectable.
				e.Node.SelectAction = TreeNodeSelectAction.None;
			}
		}

		public XmlDocument GetImportXml()
		{
			// The document is rebuilt from ViewState on first use in a request; it stays null if
			// no valid XML was ever bound.
			if (dataSourceXml == null && this.ViewState["dataSource"] != null)
			{
				dataSourceXml = new XmlDocument();
                using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.ViewState["dataSource"].ToString())))
				{
					dataSourceXml.Load(reader);
				}
			}
			return dataSourceXml;
		}

		protected void treeDeploymentElements_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
		{
			if (dataSourceXml == null && this.ViewState["dataSource"] != null)
			{
				dataSourceXml = new XmlDocument();
                using (var reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.ViewState["dataSource"].ToString())))
				{
					dataSourceXml.Load(reader);
				}
			}
			if (dataSourceXml != null)
			{
				string dataPath = e.Node.DataPath;
				// The node's DataPath is used as an XPath query into the document rebuilt from the
				// same XML the tree was bound to.
				XmlNode xmlNode = dataSourceXml.SelectSingleNode(dataPath);
				if (xmlNode != null && xmlNode.Attributes["remove"] != null)
				{
					// remove is set to the inverse of the checkbox, and ViewState is refreshed so
					// later requests keep the edit; elements with no remove attribute are not
					// changed.
					xmlNode.Attributes["remove"].Value = (!e.Node.Checked).ToString();
					this.ViewState["dataSource"] = dataSourceXml.OuterXml;
				}
			}
		}

		#region For Datastreams
		/// <summary>
		/// The walk is recursive and starts at the tree roots when nodes is null. It does not
		/// descend below a node titled "Data". Under each Data node the "Incremental Only" child
		/// takes the value of check and every other child takes its inverse. The Data node itself
		/// is checked when check is true and left as it is otherwise.
		/// </summary>
		public void SelectAllUTCMBDataOption(bool check, TreeNodeCollection nodes)
		{
			if (nodes == null)
			{
				nodes = this.treeDeploymentElements.Nodes;
			}

			foreach (TreeNode node in nodes)
			{
				if (node.Text == "Data")
				{
					if (check)
					{
						node.Checked = check;
					}

					foreach (TreeNode childNode in node.ChildNodes)
					{
						if (childNode.Text == "Incremental Only")
						{
							childNode.Checked = check;
						}
						else
						{
							childNode.Checked = !check;
						}

					}
					continue;
				}
				SelectAllUTCMBDataOption(check, node.ChildNodes);

			}
		}


		#endregion

		private void RegisterJavascriptVariables()
		{
			if (this.IsPostBack == false)
			{
				StringBuilder zJavascriptBuilder = new StringBuilder();
				zJavascriptBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
				// The localized labels are emitted as JavaScript string variables for the tree
				// script, and only on the first request.
				zJavascriptBuilder.AppendFormat("var overwrite = \"{0}\";\n\t", DesignRs.Overwrite);
				zJavascriptBuilder.AppendFormat("var keepExistingFile = \"{0}\";\n\t", DesignRs.KeepExistingFile);
				zJavascriptBuilder.AppendFormat("var incrementalOnly = \"{0}\";\n", DesignRs.IncrementalOnly);
				zJavascriptBuilder.Append("//-->\n</script>\n");

				ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "RegisterJavascriptVariables_Tree", zJavascriptBuilder.ToString(), false);
			}
			// The tree script include is registered on every request.
			ScriptManager.RegisterClientScriptInclude(this, GetType(), "JSTreeview", "JSTreeview.js");
		}
		/// <summary>
		/// Called when [selected index changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SelleZo.Rad.Web.UI.RadComboBoxSelectedIndexChangedEventArgs"/> instance containing the event data.</param>
		protected void cmbUTCMBs_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// A selected value of "1" selects Incremental Only everywhere; any other value selects
			// the other options.
			SelectAllUTCMBDataOption(cmbUTCMBs.SelectedValue == "1" ? true : false, null);
		}
	}
}
