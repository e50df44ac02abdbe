/*
 * Snippet picker user control: a folder tree rooted at the snippet service's virtual path for the
 * language in query key "l", next to a grid listing the browsable snippets under the selected
 * folder. The service is chosen by query key "n" and cached per request, as is its language info.
 * The tree is built on the first request with one level of folders; deeper levels are filled on
 * expand through a server-side callback. Clicking a folder rebinds the grid, and the grid's
 * selected value is exposed as the snippet id and resolved back to a SnippetInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class SelectSnippet : System.Web.UI.UserControl
    {
        public string SelectedSnippetId
        {
            get
            {
                // Child controls must exist before the grid's SelectedValue can be read; the cast
                // yields null when no row is selected.
                EnsureChildControls();
                return (string)SnippetsGrid.SelectedValue;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected id is not a key in the service's
        /// current list.
        /// </summary>
        public SnippetInfo SelectedSnippet
        {
            get
            {
                SnippetInfo snippet = null;
                string snippetId = SelectedSnippetId;
                if (!string.IsNullOrEmpty(snippetId))
                {
                    Snippets.TryGetValue(snippetId, out snippet);
                }
                return snippet;
            }
        }

        public SnippetLanguageInfo LanguageInfo
        {
            get
            {
                // Cached in languageInfo so one request calls GetLanguageInfo only once.
                if (languageInfo == null)
                {
                    languageInfo = SnippetService.GetLanguageInfo(Language);
                }
                return languageInfo;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only on the first request; on postbacks the existing tree is left as it is and not
            // rebuilt.
            if (!IsPostBack)
            {
                //Extract the path of the root to the snippets
                string absolutePath = VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(SnippetsRootVirtualPath), Language);
                string physicalPath = Server.MapPath(absolutePath);
                RadTreeNode node = new RadTreeNode();
                node.Text = LanguageInfo.DisplayName;
                node.Value = absolutePath;
                node.Expanded = true;
                // Starting with the language folder selected makes the grid's first binding filter
                // to that folder.
                node.Selected = true;
                FolderTreeView.Nodes.Add(node);
                BindTreeToDirectory(absolutePath, node.Nodes);
            }
            base.OnPreRender(e);
        }

        protected void OnFolderTreeViewNodeClick(object sender, RadTreeNodeEventArgs e)
        {
            // Rebind raises NeedDataSource, which reads the folder that is now selected.
            SnippetsGrid.Rebind();
        }

        /// <summary>
        /// Builds a deferred query that the grid runs when it binds: browsable snippets, narrowed
        /// to those whose Source starts with the selected folder's physical path, then ordered by
        /// Description.
        /// </summary>
        protected void OnSnippetsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            var results = (from s in Snippets.Values
                           where s.Browsable
                           select s);

            //Display only elements that are children of the selected directory url
            string rootPath = SnippetsRootVirtualPath;

            string path = FolderTreeView.SelectedValue;
            // A folder value outside the service root skips the narrowing, so the grid shows every
            // browsable snippet of the language.
            if (!string.IsNullOrEmpty(path) && path.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                string physicalPath = Server.MapPath(path);
                results = from s in results
                          where s.Source.StartsWith(physicalPath, StringComparison.OrdinalIgnoreCase)
                          select s;
            }

            results = from s in results
                      orderby s.Description
                      select s;

            SnippetsGrid.DataSource = results;
        }

        protected void OnFolderTreeViewNodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            // e.Node.Value is the virtual path that BindTreeToDirectory stored when it created the
            // node.
            BindTreeToDirectory(e.Node.Value, e.Node.Nodes);
        }

        /// <summary>
        /// Binds a tree view to a directory, that is browsable and starts with the root folder.
        /// </summary>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="coll">The collection to populate.</param>
        private void BindTreeToDirectory(string virtualPath, RadTreeNodeCollection coll)
        {
            //Ensure that we dont browse outside of the boundary of allowed folders.
            string rootPath = SnippetsRootVirtualPath;
            // Two checks guard the walk: the virtual path must start with the service root, and
            // the mapped physical path, normalised with a trailing separator, must lie under the
            // root's physical path, which rules out paths that match textually but resolve
            // elsewhere through "..".
            if (string.IsNullOrEmpty(virtualPath)
                || !virtualPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string physicalPath = Path.GetFullPath(Server.MapPath(virtualPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string rootPhysicalPath = Path.GetFullPath(Server.MapPath(rootPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!physicalPath.StartsWith(rootPhysicalPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(physicalPath);
            // A missing directory adds no nodes.
            if (directory.Exists)
            {
                foreach (DirectoryInfo info in directory.GetDirectories())
                {
                    string folderName = info.Name;
                    // Folders whose name starts with '_' are left out of the tree.
                    if (folderName[0] != '_')
                    {
                        RadTreeNode node = new RadTreeNode();
                        node.Text = folderName;
                        // Each child's value is built the same way as the root's, so it passes the
                        // root checks when the node is expanded later.
                        node.Value = VirtualPathUtility.Combine(
                            VirtualPathUtility.AppendTrailingSlash(virtualPath), 
                            info.Name);
                        // Only folders that have subfolders get callback expansion, which routes
                        // their expand to OnFolderTreeViewNodeExpand; leaf folders show no
                        // expander.
                        if (info.GetDirectories().Any())
                        {
                            node.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                        }
                        coll.Add(node);
                    }
                }
            }
        }

        private SnippetLanguageInfo languageInfo;
        private ISnippetListService snippetService;
        private string Language
        {
            // May be null when "l" is absent from the query string.
            get { return Request.QueryString["l"]; }
        }
        
        private ISnippetListService SnippetService
        {
            get
            {
                // Created on first use from query key "n" and reused for the rest of the request.
                if (snippetService == null)
                {
                    string name = Request.QueryString["n"];
                    snippetService = SnippetListService.GetSnippetListService(name);
                }
                return snippetService;
            }
        }
        
        private IDictionary<string, SnippetInfo> Snippets
        {
            get
            {
                // Fetched from the service on each access, so SelectedSnippet and the grid both
                // read the service's current list.
                return SnippetService.GetSnippetList(Language);
            }
        }

        private string SnippetsRootVirtualPath
        {
            get { return SnippetService.VirtualPath; }
        }
    }
}
