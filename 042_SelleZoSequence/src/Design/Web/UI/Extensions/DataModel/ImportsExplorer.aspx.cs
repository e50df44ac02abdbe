/*
 * Hosts an OpenFile browser over a virtual tree of workflow spaces, workflows and entity-bound
 * activities, and hands the chosen path, without its extension, back to the dialog's opener. On
 * first load the query string is read through ImportsExplorerModalDialogOptions and turned into
 * the browser's base URL and starting path. The nested provider resolves any path by walking up to
 * the root directory and back down through each parent's children, caching every lookup, misses
 * included, in a dictionary kept in HttpContext.Items for the current request. Directory classes
 * rebuild their children from the workflow runtime each time they are enumerated, and files are
 * listing entries that cannot be opened.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class ImportsExplorer : SequencePage
	{
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			OpenFile openFile = WizardForm.ActivePage.FindControl<OpenFile>("openFile");
			// Assigned on every request, postbacks included, while the root, base and initial path
			// settings below are only set on the first load.
			openFile.VirtualPathProvider = new ImportsVirtualPathProvider();
			if (!IsPostBack) {
				ImportsExplorerModalDialogOptions options = new ImportsExplorerModalDialogOptions(this, Request.Url.Query);

				openFile.RootPath = "/wf/";

				EntityNamespace basePath = null;
				EntityNamespace initialPath = null;

				if (!String.IsNullOrEmpty(options.BasePath)) {
					basePath = new EntityNamespace(options.BasePath);
				}

				// The current value is only used when a base path is also given; without BasePath
				// the value is ignored and browsing starts from an empty path.
				if (!String.IsNullOrEmpty(options.Value) && basePath != null) {
					initialPath = new EntityNamespace(options.Value);
				}

				string baseUrl = String.Empty;
				if (basePath != null) {
					// For example, Scheme "wf" and Container "space/flow" give
					// "/wf/space/flow.sqeml", which GetDirectory reduces to "/wf/space/", the
					// directory holding that entry.
					baseUrl = "/" + basePath.Scheme + "/" + basePath.Container + ".sqeml";
					baseUrl = VirtualPathUtility.GetDirectory(baseUrl);
				}

				string currentWorkingPath = String.Empty;
				if (initialPath != null) {
					if (initialPath.IsAbsolute) {
						// Absolute values are rooted under their scheme; the relative form gets no
						// leading slash.
						currentWorkingPath = "/" + initialPath.Scheme + "/" + initialPath.Container + ".sqeml";
					} else {
						// Relative path.
						currentWorkingPath = initialPath.Container + ".sqeml";
					}
				} else if (!String.IsNullOrEmpty(baseUrl)) {
					// With no current value, browsing opens in the base directory.
					currentWorkingPath = baseUrl;
				}

				openFile.BaseUrl = baseUrl;
				openFile.InitialPath = currentWorkingPath;

				openFile.UserSystemNativeImages = false;
			}
		}

		/// <summary>
		/// The selected virtual path, with its extension stripped, is escaped into a JavaScript
		/// string literal, stored in window.returnValue, and the dialog is then closed through
		/// top.closeDialog.
		/// </summary>
		protected void OnFileSelected(object sender, FileSelectedEventArgs e) {
			// Return the selected file path and close the dialog.
			ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "close", String.Format("window.returnValue = \"{0}\"; top.closeDialog(window);",
				JsUtil.StringToJsValueString(GetImport(e.VirtualPath))), true);
		}

		/// <summary>
		/// Cuts at the last dot, so "/wf/space/flow/act.sqeml" becomes "/wf/space/flow/act"; null,
		/// empty and dot-free paths come back unchanged.
		/// </summary>
		private static string GetImport(string path) {
			if (String.IsNullOrEmpty(path)) {
				return path;
			}

			int index = path.LastIndexOf('.');
			if (index == -1) {
				return path;
			}

			return path.Substring(0, index);
		}

		/// <summary>
		/// Any logged-in user may open the explorer.
		/// </summary>
		protected override bool IsAccessAllowed() {
			return IsLoggedIn();
		}

		private class ImportsVirtualPathProvider : VirtualPathProvider
		{
			private ImportVirtualDirectory rootDirectory;

			public ImportsVirtualPathProvider() {
				this.rootDirectory = new WorkflowRootVirtualDirectory("/wf");
			}

			internal ImportVirtualDirectory RootDirectory {
				get {
					return this.rootDirectory;
				}
			}

			/// <summary>
			/// Combines the two paths and returns the resolved node's own path, or null when the
			/// combination does not resolve to a node in the tree.
			/// </summary>
			public override string CombineVirtualPaths(string basePath, string relativePath) {
				VirtualFileBase virtualFile = GetCombinedVirtualPath(basePath, relativePath);
				if (virtualFile != null) {
					return virtualFile.VirtualPath;
				}
				return null;
			}

			/// <summary>
			/// Existence follows from the type that the resolved node has, so a file path is not a
			/// directory and vice versa.
			/// </summary>
			public override bool DirectoryExists(string virtualDir) {
				if (GetVirtualPath(virtualDir) is ImportVirtualDirectory) {
					return true;
				}
				return false;
			}

			public override VirtualDirectory GetDirectory(string virtualDir) {
				ImportVirtualDirectory vdir = GetVirtualPath(virtualDir) as ImportVirtualDirectory;
				if (vdir != null) {
					return vdir;
				}
				return null;
			}

			public override bool FileExists(string virtualPath) {
				if (GetVirtualPath(virtualPath) is ImportVirtualFile) {
					return true;
				}
				return false;
			}

			public override VirtualFile GetFile(string virtualPath) {
				ImportVirtualFile vfile = GetVirtualPath(virtualPath) as ImportVirtualFile;
				if (vfile != null) {
					return vfile;
				}
				return null;
			}

			/// <summary>
			/// These three overrides return null instead of calling the base provider, so no hash,
			/// cache key or dependency is supplied for these paths.
			/// </summary>
			public override string GetFileHash(string virtualPath, System.Collections.IEnumerable virtualPathDependencies) {
				return null;
			}

			public override string GetCacheKey(string virtualPath) {
				return null;
			}

			public override System.Web.Caching.CacheDependency GetCacheDependency(string virtualPath, System.Collections.IEnumerable virtualPathDependencies, DateTime utcStart) {
				return null;
			}

			private VirtualFileBase GetCombinedVirtualPath(string basePath, string relativePath) {
				return GetVirtualPath(VirtualPathUtility.Combine(basePath, relativePath));
			}

			private VirtualFileBase GetVirtualPath(string virtualPath) {
				// A substring test, not a prefix test: any path containing the root's virtual path
				// anywhere, ignoring case, goes on to resolution, and every other path is null.
				if (virtualPath.IndexOf(this.rootDirectory.VirtualPath, 0, StringComparison.OrdinalIgnoreCase) == -1) {
					return null;
				}

				// Per-request caching
				IDictionary<string, VirtualFileBase> virtualPathCache;
				HttpContext context = HttpContext.Current;

				if (context != null) {
					// The cache is keyed by the provider type in the request's Items, so it lasts
					// for one request and is shared by every provider instance in it; outside a
					// request each call gets a fresh dictionary and nothing is reused.
					virtualPathCache = (IDictionary<string, VirtualFileBase>)context.Items[typeof(ImportsVirtualPathProvider)];
					if (virtualPathCache == null) {
						virtualPathCache = new Dictionary<string, VirtualFileBase>((StringComparer.OrdinalIgnoreCase));
						context.Items[typeof(ImportsVirtualPathProvider)] = virtualPathCache;
					}
				}
				else {
					virtualPathCache = new Dictionary<string, VirtualFileBase>((StringComparer.OrdinalIgnoreCase));
				}

				return GetCachedVirtualPath(virtualPath, virtualPathCache);
			}

			/// <summary>
			/// Resolves recursively: a path equal to the root, ignoring case, is the root; any
			/// other path resolves its parent first and then asks that directory for the child
			/// named by the last segment. The result is cached even when null, so repeated misses
			/// in one request are not walked again.
			/// </summary>
			private VirtualFileBase GetCachedVirtualPath(string virtualPath, IDictionary<string, VirtualFileBase> virtualPathCache) {
				VirtualFileBase result = null;
				if (!virtualPathCache.TryGetValue(virtualPath, out result)) {
					if (String.Compare(virtualPath, rootDirectory.VirtualPath, true) == 0) {
						result = rootDirectory;
					} else if (result == null) {
						string parent = VirtualPathUtility.GetDirectory(virtualPath);

						ImportVirtualDirectory vdir = GetCachedVirtualPath(parent, virtualPathCache) as ImportVirtualDirectory;
						if (vdir != null) {
							// The trailing slash is removed first so that a directory path yields
							// its own name rather than an empty one.
							result = vdir.GetChildren(VirtualPathUtility.GetFileName(VirtualPathUtility.RemoveTrailingSlash(virtualPath)));
						}
					}

					virtualPathCache[virtualPath] = result;
				}

				return result;
			}
		}

		/// <summary>
		/// Base for every directory in the tree: subclasses supply only VirtualDirectories and
		/// VirtuaFiles, both empty by default, and the sealed overrides expose them to the hosting
		/// layer, with Children listing directories before files.
		/// </summary>
		internal abstract class ImportVirtualDirectory : VirtualDirectory
		{
			internal ImportVirtualDirectory(string virtualPath)
				: base(virtualPath) {
			}

			public sealed override System.Collections.IEnumerable Children {
				get {
					List<VirtualFileBase> virtualFileBaseCollection = new List<VirtualFileBase>();
					foreach (ImportVirtualDirectory d in this.VirtualDirectories) {
						virtualFileBaseCollection.Add(d);
					}

					foreach (ImportVirtualFile f in this.VirtuaFiles) {
						virtualFileBaseCollection.Add(f);
					}

					return virtualFileBaseCollection;
				}
			}

			public sealed override System.Collections.IEnumerable Directories {
				get { return this.VirtualDirectories; }
			}

			public sealed override System.Collections.IEnumerable Files {
				get { return this.VirtuaFiles; }
			}

			protected virtual IEnumerable<ImportVirtualDirectory> VirtualDirectories {
				get { return new ImportVirtualDirectory[] {}; }
			}

			protected virtual IEnumerable<ImportVirtualFile> VirtuaFiles {
				get { return new ImportVirtualFile[] { }; }
			}

			/// <summary>
			/// Linear scan over a freshly built Children list, comparing each child's path without
			/// its trailing slash to the combined path, ignoring case; null when no child matches.
			/// </summary>
			public virtual VirtualFileBase GetChildren(string name) {
				string combinedChildVirtualPath = VirtualPathUtility.Combine(this.VirtualPath, name);
				
				foreach (VirtualFileBase f in this.Children) {
					if (String.Compare(VirtualPathUtility.RemoveTrailingSlash(f.VirtualPath), combinedChildVirtualPath, true) == 0) {
						return f;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Exists only to appear in listings and be selected; Open throws NotSupportedException.
		/// </summary>
		internal sealed class ImportVirtualFile : VirtualFile
		{
			internal ImportVirtualFile(string virtualPath)
				: base(virtualPath) {
			}

			public override System.IO.Stream Open() {
				throw new NotSupportedException();
			}
		}

		internal sealed class WorkflowVirtualDirectory : ImportVirtualDirectory
		{
			private Workflow workflow;

			internal WorkflowVirtualDirectory(Workflow workflow, string virtualPath)
				: base(virtualPath) {
				this.workflow = workflow;
			}

			/// <summary>
			/// One .sqeml entry per activity implementing IEntityBoundActivity, named by the
			/// escaped activity name; other activities are not listed.
			/// </summary>
			protected override IEnumerable<ImportVirtualFile> VirtuaFiles {
				get {
					foreach (var activity in this.workflow.Activities) {
						if (activity is SelleZo.Sequence.Activities.IEntityBoundActivity) {
							yield return new ImportVirtualFile(VirtualPathUtility.Combine(this.VirtualPath, EntityNamespace.EscapeContainerString(activity.Name) + ".sqeml"));
						}
					}
				}
			}
		}

		internal sealed class WorkflowSpaceVirtualDirectory : ImportVirtualDirectory
		{
			private WorkflowSpace workflowSpace;

			internal WorkflowSpaceVirtualDirectory(WorkflowSpace workflowSpace, string virtualPath)
				: base(virtualPath) {
				this.workflowSpace = workflowSpace;
			}

			protected override IEnumerable<ImportVirtualDirectory> VirtualDirectories {
				get {
					var activeWorkflow = this.workflowSpace.ActiveWorkflow;
					if (activeWorkflow != null) {
						// When there is an active workflow it is listed first under the fixed name
						// "{active}", ahead of one entry per workflow under its escaped name.
						yield return new WorkflowVirtualDirectory(activeWorkflow, VirtualPathUtility.Combine(this.VirtualPath, "{active}"));
					}

					foreach (var workflow in this.workflowSpace.Workflows) {
						yield return new WorkflowVirtualDirectory(workflow, VirtualPathUtility.Combine(this.VirtualPath, EntityNamespace.EscapeContainerString(workflow.Name)));
					}
				}
			}
		}

		internal sealed class WorkflowRootVirtualDirectory : ImportVirtualDirectory
		{
			internal WorkflowRootVirtualDirectory(string virtualPath)
				: base(virtualPath) {
			}

			protected override IEnumerable<ImportVirtualDirectory> VirtualDirectories {
				get {
					// With no engine or no definition service the root simply has no children.
					var engine = Runtime.WorkflowRuntime.Engine;
					if (engine != null) {
						var definitionService = engine.GetService<Runtime.IWorkflowDefinitionService>();
						if (definitionService != null) {
							foreach (var workflowSpace in definitionService.WorkflowSpaces) {
								yield return new WorkflowSpaceVirtualDirectory(workflowSpace, VirtualPathUtility.Combine(this.VirtualPath, EntityNamespace.EscapeContainerString(workflowSpace.Name)));
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Dialog settings for the explorer page; the base path travels in the dialog URL's query
	/// string under the "baseUrl" key.
	/// </summary>
	public class ImportsExplorerModalDialogOptions : ShowModalDialogOptions
	{
		private const string InitialPathKey = "defaultUrl";
		private const string BasePathKey = "baseUrl";

		public ImportsExplorerModalDialogOptions(System.Web.UI.Control owner)
			: this(owner, String.Empty) {
		}

		public ImportsExplorerModalDialogOptions(System.Web.UI.Control owner, string query)
			: base(owner, query) {
			// Fixed 600 by 500 pixel dialog, centred, scrollable and resizable.
			Url = "~/Web/UI/Extensions/DataModel/ImportsExplorer.aspx";
			Center = true;
			Scrollable = true;
			Resizable = true;
			Width = System.Web.UI.WebControls.Unit.Pixel(600);
			Height = System.Web.UI.WebControls.Unit.Pixel(500);
		}

		/// <summary>
		/// Reads and writes the same query key that the page reads back on its first load.
		/// </summary>
		public string BasePath {
			get {
				return this.QueryString[BasePathKey];
			}
			set {
				this.QueryString[BasePathKey] = value;
			}
		}
	}
}
