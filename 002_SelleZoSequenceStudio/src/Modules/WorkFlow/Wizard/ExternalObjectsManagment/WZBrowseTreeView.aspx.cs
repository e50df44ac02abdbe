/*
 * Fills a tree view with the folders and files under the site's Shared Resources folder, one level
 * at a time. On the first request the root node's value is set to the mapped folder path and its
 * direct children are built. Each folder node is marked to populate on demand, so expanding it
 * raises treeView_TreeNodePopulate, which builds that folder's children the same way. File nodes
 * render a span whose double-click calls the client script ShowFullPath with a path relative to
 * the shared folder and the file name.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using System.IO;
using System.Web;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ExternalObjectsManagment
{
	public class WZBrowseTreeView : BaseExternalObjectsPage
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage FilesTreeViewPage;

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
                var treeView = FilesTreeViewPage.FindControl<TreeView>("treeView");
                treeView.Nodes[0].Value = Server.MapPath("~/Shared Resources");
				BuildTree(treeView.Nodes[0]);
			}
		}

		private void BuildTree(TreeNode node)
		{
			string path = node.Value;
			// Only a folder that exists and is either the shared root or lies beneath it gets
			// children; a node value pointing anywhere else yields none. Appending the separator
			// before StartsWith keeps a sibling folder such as "Shared Resources2" from matching
			// the root.
			var rootPath = Path.GetFullPath(Server.MapPath("~/Shared Resources")).TrimEnd(Path.DirectorySeparatorChar);
			var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
			var dir = new DirectoryInfo(fullPath);
			if (dir.Exists && (string.Equals(fullPath, rootPath, StringComparison.OrdinalIgnoreCase)
				|| fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
			{
				var directories = dir.GetDirectories();
				foreach (var directory in directories)
				{
					var currentDir = new TreeNode(directory.Name, directory.FullName)
										{
											PopulateOnDemand = true,
											Expanded = false
										};
					node.ChildNodes.Add(currentDir);
				}

				var files = dir.GetFiles();

				var mappedPath = Server.MapPath("~/Shared Resources");

				foreach (var file in files)
				{
					// Strips the mapped root from the full path, so root\docs\a.txt becomes
					// \docs\a.txt, then doubles each backslash so it survives inside the
					// JavaScript string literal.
					var fileFullName = file.FullName.Replace(mappedPath, "").Replace(@"\", @"\\");
					var fileName = Path.GetFileName(file.FullName);
					// Single quotes are escaped for the script string and the whole argument is
					// attribute-encoded, while the visible name is HTML-encoded, because the node
					// text is built as markup.
					var text = @"<span ondblclick=""ShowFullPath('" + HttpUtility.HtmlAttributeEncode((fileFullName + @";" + fileName).Replace("'", @"\'")) + @"')"">" + HttpUtility.HtmlEncode(file.Name) + @"</span>";
					// File nodes have no select action and never populate on demand, so a click
					// does nothing on the server; only the double-click script acts on them.
					var currentFile = new TreeNode(text, fileFullName)
									{
										PopulateOnDemand = false,
										Expanded = false,
										SelectAction = TreeNodeSelectAction.None
									};
					node.ChildNodes.Add(currentFile);
				}
			}
		}

		/// <summary>
		/// Raised the first time a folder node marked PopulateOnDemand is expanded; its Value holds
		/// the folder's full path, set when the node was created.
		/// </summary>
		protected void treeView_TreeNodePopulate(object sender, TreeNodeEventArgs e)
		{
			BuildTree(e.Node);
		}
	}
}
