/*
 * Lets the user pick a solution of the type given in the query string, using an OpenFile browser
 * backed by a private virtual path provider. The provider lists each matching solution as a file
 * named after its escaped name plus ".sqsln" under "/sln". On the first load it preselects the
 * solution named in the query if that solution has the requested type. When the user picks a file,
 * the provider maps it back to its solution, whose id is returned to the client through
 * window.returnValue before the dialog closes. Paths are resolved through their parent
 * directories, and lookups are cached for each request in HttpContext.Items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionPickerWizard : SequencePage
	{
		/// <summary>
		/// Must match the "/sln" root that SolutionVirtualPathProvider passes to its root
		/// directory, or OnFileSelected paths would not resolve.
		/// </summary>
		private const String RootDirectory = "/sln";
		private const String SolutionTypeIdKey = "solutionTypeId";

		private OpenFile SolutionOpenFile
		{
			get { return (WizardForm.ActivePage.FindControl<OpenFile>("SolutionOpenFile")); }
		}

		private Guid SolutionTypeId
		{
			get
			{
				Guid id;
				// The parse result is ignored, and the query string is parsed again on every read
				// of this property.
				GuidUtil.TryParse(Request.QueryString[SolutionTypeIdKey], out id);
				return id;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var openFile = SolutionOpenFile;

			// Set before the IsPostBack check so the provider is also present on postbacks, where
			// OnFileSelected resolves the chosen file through it.
			openFile.VirtualPathProvider = new SolutionVirtualPathProvider(SolutionTypeId);

			if(!IsPostBack)
			{
				// Built from this request's query string, so SelectedSolution reads the id that
				// the caller put in the picker URL.
				var options = new SolutionPickerPageModalDialogOptions(this, Request.Url.Query);
				var path = GetPathFromOptions(options);

				if (!String.IsNullOrEmpty(path))
				{
					// The extension is added only to a real name, matching the file names built in
					// SolutionRootVirtualDirectory; with no preselection, InitialPath stays null.
					path += ".sqsln";
				}

				openFile.RootPath = RootDirectory + "/";
				openFile.BaseUrl = RootDirectory + "/";
				openFile.InitialPath = path;
				openFile.UserSystemNativeImages = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var type = "Solution";

			// The title defaults to "Select Solution"; for a type with a DisplayNameAttribute of
			// "Sales Solution", it becomes "Select Sales Solution".
			if(SolutionTypeId != Guid.Empty)
			{
				var definitionService = Engine.GetService<IWorkflowDefinitionService>();
				var solutionType = definitionService.Factory.GetSolutionType(SolutionTypeId);

				var attr = AttributeUtil.GetAttribute<System.ComponentModel.DisplayNameAttribute>(solutionType);

				if(attr != null)
				{
					type = attr.DisplayName;
				}
			}

			WizardForm.ActivePage.Title = "Select " + type;
		}

		protected void OnFileSelected(Object sender, FileSelectedEventArgs e)
		{
			// The picked path is prefixed with the root, so "Orders.sqsln" is looked up as
			// "/sln/Orders.sqsln"; directories and unknown paths give null, and nothing happens.
			var file = SolutionOpenFile.VirtualPathProvider.GetFile(RootDirectory + "/" + e.VirtualPath) as SolutionVirtualFile;

			if(file != null)
			{
				var solutionIdLiteral = "";
				var solution = file.Solution;
				// The id is wrapped in double quotes so the script receives it as a JavaScript
				// string literal.
				solutionIdLiteral = '"' + solution.Id.ToString() + '"';

				// Registered through ScriptManager so the script also runs when the selection
				// comes in a partial postback.
				ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "close", String.Format("window.returnValue = {0}; top.closeDialog(window);", solutionIdLiteral), true);
			}
		}

		/// <summary>
		/// Removes the last extension: "Orders.sqsln" gives "Orders"; null, empty or dot-free input
		/// is returned unchanged.
		/// </summary>
		private static String GetName(String path)
		{
			if(String.IsNullOrEmpty(path))
			{
				return path;
			}

			var index = path.LastIndexOf('.');

			if(index == -1)
			{
				return path;
			}

			return path.Substring(0, index);
		}

		private String GetPathFromOptions(SolutionPickerPageModalDialogOptions options)
		{
			var definitionService = Engine.GetService<IWorkflowDefinitionService>();
			var solutionId = options.SelectedSolution;
			Solution solution;

			// Returns null when no id was passed, the solution is not found, or its runtime type
			// differs exactly from the requested type.
			if(solutionId != Guid.Empty && definitionService.TryGetSolution(solutionId, out solution))
			{
				var type = definitionService.Factory.GetSolutionType(SolutionTypeId);

				if(solution.GetType() == type)
				{
					return GetPathFromSolution(solution);
				}
			}

			return null;
		}

		public String GetPathFromSolution(Solution solution)
		{
			return VirtualPathUtilityEx.EscapeName(solution.Name);
		}

		#region Class: SolutionVirtualPathProvider

		/// <summary>
		/// Serves the "/sln" tree of solutions to OpenFile; any path outside that tree resolves to
		/// null.
		/// </summary>
		private class SolutionVirtualPathProvider : VirtualPathProvider
		{
			#region Instance Field(s)

			private SolutionVirtualDirectoryBase rootDirectory;

			#endregion
			#region Instance Propert(y/ies)

			internal SolutionVirtualDirectoryBase RootDirectory
			{
				get { return (rootDirectory); }
			}
			#endregion
			#region Constructor(s)

			public SolutionVirtualPathProvider() : this(Guid.Empty)
			{
			}

			public SolutionVirtualPathProvider(Guid solutionType)
			{
				// The solution type goes to the root directory, which lists only solutions of
				// exactly that type.
				rootDirectory = new SolutionRootVirtualDirectory("/sln", solutionType);
			}

			#endregion
			#region Instance Method(s)

			/// <summary>
			/// Combines the paths only if the result resolves to a known entry; otherwise it
			/// returns null instead of a combined path string.
			/// </summary>
			public override String CombineVirtualPaths(String basePath, string relativePath)
			{
				var virtualPath = GetCombinedVirtualPath(basePath, relativePath);

				if(virtualPath != null)
				{
					return (virtualPath.VirtualPath);
				}

				return (null);
			}

			/// <summary>
			/// Existence checks depend on the kind of entry that the path resolves to, so a
			/// solution file is never reported as a directory.
			/// </summary>
			public override Boolean DirectoryExists(String virtualDir)
			{
				if(GetVirtualPath(virtualDir) is SolutionVirtualDirectoryBase)
				{
					return (true);
				}

				return (false);
			}

			public override VirtualDirectory GetDirectory(String virtualDir)
			{
				var directory = GetVirtualPath(virtualDir) as SolutionVirtualDirectoryBase;

				if(directory != null)
				{
					return (directory);
				}

				return (null);
			}

			public override Boolean FileExists(String virtualPath)
			{
				if(GetVirtualPath(virtualPath) is SolutionVirtualFile)
				{
					return (true);
				}

				return (false);
			}

			public override VirtualFile GetFile(String virtualPath)
			{
				var file = GetVirtualPath(virtualPath) as SolutionVirtualFile;

				if(file != null)
				{
					return (file);
				}

				return (null);
			}

			public override String GetFileHash(String virtualPath, IEnumerable virtualPathDependencies)
			{
				return (null);
			}

			public override String GetCacheKey(String virtualPath)
			{
				return (null);
			}

			public override CacheDependency GetCacheDependency(String virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
			{
				return (null);
			}

			private VirtualFileBase GetCombinedVirtualPath(String basePath, String relativePath)
			{
				return (GetVirtualPath(VirtualPathUtility.Combine(basePath, relativePath)));
			}

			private VirtualFileBase GetVirtualPath(String virtualPath)
			{
				// A case-insensitive substring test: any path that contains the root path anywhere
				// passes, and all other paths return null without touching the cache.
				if(virtualPath.IndexOf(rootDirectory.VirtualPath, 0, StringComparison.OrdinalIgnoreCase) == -1)
				{
					// Request has nothing to do with us
					return (null);
				}

				IDictionary< String, VirtualFileBase > virtualPathCache = null;

				var context = HttpContext.Current;

				if(context != null)
				{
					// The cache is keyed by the provider type, so it lasts for one request and is
					// shared by every provider instance in that request.
					virtualPathCache = (IDictionary< String, VirtualFileBase >)context.Items[ typeof(SolutionVirtualPathProvider) ];

					if(virtualPathCache == null)
					{
						// We cache results to avoid re-parsing in case of embedded resources and control directives
						virtualPathCache = new Dictionary< String, VirtualFileBase >(StringComparer.OrdinalIgnoreCase);
						context.Items[ typeof( SolutionVirtualPathProvider ) ] = virtualPathCache;
					}
				}
				else
				{
					// Without an HttpContext, a new dictionary is made on each call, so results
					// are shared only within a single recursive lookup.
					virtualPathCache = new Dictionary< String, VirtualFileBase >(StringComparer.OrdinalIgnoreCase);
				}

				return (GetCachedVirtualPath(virtualPath, virtualPathCache));
			}

			private VirtualFileBase GetCachedVirtualPath(String virtualPath, IDictionary< String, VirtualFileBase > virtualPathCache)
			{
				VirtualFileBase file;

				// Misses are stored as null too, so a path that does not resolve is not looked up
				// again in the same request.
				if(!virtualPathCache.TryGetValue(virtualPath, out file))
				{
					if(String.Compare(virtualPath, rootDirectory.VirtualPath, true) == 0)
					{
						// we are requesting the root directory...
						file = rootDirectory;
					}
					else if(file == null)
					{
						// The parent directory is resolved first, recursing until the path equals
						// the root, and its result is cached along the way.
						var directory = GetCachedVirtualPath(VirtualPathUtility.GetDirectory(virtualPath), virtualPathCache) as SolutionVirtualDirectoryBase;

						if(directory != null)
						{
							// The trailing slash is removed so a directory path also yields its
							// last segment; for "/sln/Orders.sqsln" the name looked up is
							// "Orders.sqsln".
							file = directory.GetChildren(VirtualPathUtility.GetFileName(VirtualPathUtility.RemoveTrailingSlash(virtualPath)));
						}
					}

					virtualPathCache[virtualPath] = file;
				}

				return (file);
			}

			#endregion
		}

		#endregion
		#region Class: SolutionVirtualDirectoryBase

		private abstract class SolutionVirtualDirectoryBase : VirtualDirectory
		{
			internal SolutionVirtualDirectoryBase(String virtualPath) : base(virtualPath)
			{
			}

			/// <summary>
			/// Lists subdirectories first, then files, as one list that GetChildren scans.
			/// </summary>
			public sealed override IEnumerable Children
			{
				get
				{
					var childDirectories = new List< VirtualFileBase >();

					foreach(SolutionVirtualDirectoryBase childDirectory in VirtualDirectories)
					{
						childDirectories.Add(childDirectory);
					}

					foreach(SolutionVirtualFile childFile in VirtuaFiles)
					{
						childDirectories.Add(childFile);
					}

					return (childDirectories);
				}
			}

			public sealed override IEnumerable Directories
			{
				get { return (VirtualDirectories); }
			}

			public sealed override IEnumerable Files
			{
				get { return (VirtuaFiles); }
			}

			/// <summary>
			/// Empty by default; the root overrides only the file list, so the tree is flat, with
			/// no subdirectories.
			/// </summary>
			protected virtual IEnumerable<SolutionVirtualDirectoryBase> VirtualDirectories
			{
				get { return (Enumerable.Empty< SolutionVirtualDirectoryBase >()); }
			}

			protected virtual IEnumerable<SolutionVirtualFile> VirtuaFiles
			{
				get { return (Enumerable.Empty< SolutionVirtualFile >()); }
			}

			/// <summary>
			/// A linear, case-insensitive match of the combined child path against each child's
			/// path without its trailing slash; returns the first match or null.
			/// </summary>
			public virtual VirtualFileBase GetChildren(String name)
			{
				var childPath = VirtualPathUtility.Combine(VirtualPath, name);

				foreach (VirtualFileBase child in Children)
				{
					var virtualPath = VirtualPathUtility.RemoveTrailingSlash(child.VirtualPath);

					if (String.Compare(virtualPath, childPath, true) == 0)
					{
						return (child);
					}
				}

				return (null);
			}
		}

		#endregion
		#region Class: SolutionVirtualFile

		/// <summary>
		/// Stands for one solution in the listing; it carries the Solution object, and Open throws,
		/// so there is no file content to read.
		/// </summary>
		private class SolutionVirtualFile : VirtualFile
		{
			private Solution solution;

			internal SolutionVirtualFile(Solution solution, String virtualPath) : base(virtualPath)
			{
				this.solution = solution;
			}

			internal Solution Solution
			{
				get { return (solution); }
			}

			public override Stream Open()
			{
				throw (new NotSupportedException());
			}
		}
		#endregion
		#region Class: SolutionRootVirtualDirectory

		private sealed class SolutionRootVirtualDirectory : SolutionVirtualDirectoryBase
		{
			private Guid solutionType;

			internal SolutionRootVirtualDirectory(String virtualPath) : this(virtualPath, Guid.Empty)
			{
			}

			internal SolutionRootVirtualDirectory(String virtualPath, Guid solutionType) : base(virtualPath)
			{
				this.solutionType = solutionType;
			}
			private Guid SolutionType
			{
				get { return (solutionType); }
			}

			protected override IEnumerable<SolutionVirtualFile> VirtuaFiles
			{
				get
				{
					// With no engine or no definition service, the root lists no files.
					var engine = WorkflowRuntime.Engine;

					if(engine != null)
					{
						var definitionService = engine.GetService<IWorkflowDefinitionService>();

						if (definitionService != null)
						{
							var type = definitionService.Factory.GetSolutionType(SolutionType);

							// Solutions are matched by exact runtime type, so instances of derived
							// types are left out.
							foreach (var solution in (definitionService.Solutions.Where(s => s.GetType() == type)))
							{
								// The file name is built the same way as in GetPathFromSolution
								// plus ".sqsln", so a preselected InitialPath names the same
								// entry.
								yield return new SolutionVirtualFile(solution, VirtualPathUtility.Combine(VirtualPath, VirtualPathUtilityEx.EscapeName(solution.Name) + ".sqsln"));
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
