/*
 * The dialog page behind WorkflowPicker shows workflows as a file tree through an OpenFile control
 * backed by a private VirtualPathProvider, and returns the chosen workflow to the opener. The
 * provider maps "/wf/" to one directory per workflow space; inside each directory there is an
 * "{active}.sqwf" entry when the space has an active workflow, plus one ".sqwf" entry per
 * workflow. Paths are resolved through a per-request cache in HttpContext.Items. On first load,
 * the selectedWorkflow and selectedSpace query values preselect a file. When a file is selected,
 * the workflow id, the space id for the active entry and the display path go back as a script
 * array that closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Hosting;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowPickerPage : SequencePage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage WizardTemplatedPage;

        /// <summary>
        /// Looked up again on every access inside the wizard's currently active page.
        /// </summary>
        private OpenFile WorkflowOpenFile
        {
            get { return WizardForm.ActivePage.FindControl<OpenFile>("WorkflowOpenFile"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var file = WorkflowOpenFile;
            // Assigned on every load, postbacks included, before the OpenFile control is
            // configured or used.
            file.VirtualPathProvider = new WorkflowVirtualPathProvider();

            if (!IsPostBack)
            {
                // Parses the query string the page was opened with, so SelectedWorkflow and
                // SelectedWorkflowSpace see the values the picker's URL modifier appended.
                var options = new WorkflowPickerPageModalDialogOptions(this, Request.Url.Query);
                var baseUrl = "/wf/";
                // The path comes back without an extension while the virtual files end in .sqwf,
                // so the extension is appended. For an active choice, for example, it becomes
                // escaped space + "/" + escaped "{active}" + ".sqwf", which is the name
                // WorkflowSpaceVirtualDirectory gives that entry.
                var initialPath = WorkflowPicker.GetPathFromOptions(options);
                if (!string.IsNullOrEmpty(initialPath))
                {
                    initialPath += ".sqwf";
                }

                file.RootPath = "/wf/";
                file.BaseUrl = baseUrl;
                file.InitialPath = initialPath;
                file.UserSystemNativeImages = false;
            }
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        /// <summary>
        /// Maps the selected relative path back under /wf/ to get the virtual file and its Workflow
        /// object. Only WorkflowVirtualFile results are handled; a directory or an unknown path
        /// does nothing.
        /// </summary>
        protected void OnFileSelected(object sender, FileSelectedEventArgs e)
        {
            var workflowFile = WorkflowOpenFile.VirtualPathProvider.GetFile("/wf/" + e.VirtualPath) as WorkflowVirtualFile;
            if (workflowFile != null)
            {
                var workflowArray = "";
                var workflow = workflowFile.Workflow;
                // Only the active entry sends the space id, which the picker's server code turns
                // into an ActiveWorkflowReference; a named entry sends an empty second element.
                var isActive = (workflowFile is ActiveWorkflowVirtualFile);
                // The path is decoded for display, then passed through JsUtil.EncloseJsValueString
                // before it goes into the array literal; the guid strings contain only hex digits
                // and hyphens.
                var name = Server.UrlDecode(WorkflowPicker.GetPathFromWorkflow(workflow, isActive));
                name = JsUtil.EncloseJsValueString(name);

                if (isActive)
                {
                    workflowArray = "[\"" + workflow.Id.ToString() + "\", \"" + workflow.Space.Id.ToString() + "\", " + name + "]";
                }
                else
                {
                    workflowArray = "[\"" + workflow.Id.ToString() + "\", \"\", " + name + "]";
                }

                // The dialog closes itself from the client, and the opener receives the array through
                // window.returnValue.
                ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "close", string.Format("window.returnValue = {0}; top.closeDialog(window);", workflowArray), true);
            }
        }

        /// <summary>
        /// Strips everything from the last dot onward, so "Order.sqwf" becomes "Order". Null, empty
        /// or dotless input comes back unchanged.
        /// </summary>
        private static string GetName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var separatorIndex = path.LastIndexOf('.');
            if (separatorIndex == -1)
            {
                return path;
            }

            return path.Substring(0, separatorIndex);
        }

        #region Nested Types

        /// <summary>
        /// Serves the workflow tree rooted at /wf. Every lookup goes through GetVirtualPath, so
        /// existence checks and Get calls within one request work on the same resolved objects.
        /// </summary>
        private class WorkflowVirtualPathProvider : VirtualPathProvider
        {
            private WorkflowVirtualDirectoryBase rootDirectory;

            public WorkflowVirtualPathProvider()
            {
                rootDirectory = new WorkflowRootVirtualDirectory("/wf");
            }

            internal WorkflowVirtualDirectoryBase RootDirectory
            {
                get { return rootDirectory; }
            }

            /// <summary>
            /// Returns the combined path only when it resolves to a node in the tree; otherwise
            /// returns null.
            /// </summary>
            public override string CombineVirtualPaths(string basePath, string relativePath)
            {
                var combinedPath = GetCombinedVirtualPath(basePath, relativePath);
                if (combinedPath != null)
                {
                    return combinedPath.VirtualPath;
                }

                return null;
            }

            /// <summary>
            /// True only for a directory node; a file path or a path that doesn't resolve gives
            /// false.
            /// </summary>
            public override bool DirectoryExists(string virtualDir)
            {
                var directory = GetVirtualPath(virtualDir);
                if (directory is WorkflowVirtualDirectoryBase)
                {
                    return true;
                }

                return false;
            }

            public override VirtualDirectory GetDirectory(string virtualDir)
            {
                var directory = GetVirtualPath(virtualDir) as WorkflowVirtualDirectoryBase;
                if (directory != null)
                {
                    return directory;
                }

                return null;
            }

            /// <summary>
            /// True only for a WorkflowVirtualFile; directories and paths that don't resolve give
            /// false.
            /// </summary>
            public override bool FileExists(string virtualPath)
            {
                var file = GetVirtualPath(virtualPath);
                if (file is WorkflowVirtualFile)
                {
                    return true;
                }

                return false;
            }

            public override VirtualFile GetFile(string virtualPath)
            {
                var file = GetVirtualPath(virtualPath) as WorkflowVirtualFile;
                if (file != null)
                {
                    return file;
                }

                return null;
            }

            /// <summary>
            /// No file hash, cache key or cache dependency is offered for these virtual entries.
            /// </summary>
            public override string GetFileHash(string virtualPath, System.Collections.IEnumerable virtualPathDependencies)
            {
                return null;
            }

            public override string GetCacheKey(string virtualPath)
            {
                return null;
            }

            public override System.Web.Caching.CacheDependency GetCacheDependency(string virtualPath, System.Collections.IEnumerable virtualPathDependencies, DateTime utcStart)
            {
                return null;
            }

            private VirtualFileBase GetCombinedVirtualPath(string basePath, string relativePath)
            {
                return GetVirtualPath(VirtualPathUtility.Combine(basePath, relativePath));
            }

            /// <summary>
            /// A path that doesn't contain the root path returns null at once. Otherwise resolution
            /// is memoised for the current request in HttpContext.Items under this type's key, with
            /// case-insensitive matching. Without an HttpContext, a throwaway dictionary is used,
            /// so nothing is shared between calls.
            /// </summary>
            private VirtualFileBase GetVirtualPath(string virtualPath)
            {
                if (virtualPath.IndexOf(rootDirectory.VirtualPath, 0, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    return null;
                }

                IDictionary<string, VirtualFileBase> virtualPathCache = null;
                var httpContext = HttpContext.Current;
                if (httpContext != null)
                {
                    virtualPathCache = (IDictionary<string, VirtualFileBase>) httpContext.Items[typeof(WorkflowVirtualPathProvider)];
                    if (virtualPathCache == null)
                    {
                        virtualPathCache = new Dictionary<string, VirtualFileBase>(StringComparer.OrdinalIgnoreCase);
                        httpContext.Items[typeof(WorkflowVirtualPathProvider)] = virtualPathCache;
                    }
                }
                else
                {
                    virtualPathCache = new Dictionary<string, VirtualFileBase>(StringComparer.OrdinalIgnoreCase);
                }

                return GetCachedVirtualPath(virtualPath, virtualPathCache);
            }

            /// <summary>
            /// Recursive: on a miss it resolves the parent directory first, then asks that
            /// directory for the child named by the last path segment. For example,
            /// "/wf/Sales/Order.sqwf" resolves "/wf/Sales/" and then the child "Order.sqwf". A
            /// failed lookup is stored as null too, so a bad path is walked only once per request.
            /// </summary>
            private VirtualFileBase GetCachedVirtualPath(string virtualPath, IDictionary<string, VirtualFileBase> virtualPathCache)
            {
                VirtualFileBase cachedDirectory;
                if (!virtualPathCache.TryGetValue(virtualPath, out cachedDirectory))
                {
                    if (string.Compare(virtualPath, rootDirectory.VirtualPath, true) == 0)
                    {
                        cachedDirectory = rootDirectory;
                    }
                    else if (cachedDirectory == null)
                    {
                        var parentDirectory = GetCachedVirtualPath(VirtualPathUtility.GetDirectory(virtualPath), virtualPathCache) as WorkflowVirtualDirectoryBase;
                        if (parentDirectory != null)
                        {
                            cachedDirectory = parentDirectory.GetChildren(VirtualPathUtility.GetFileName(VirtualPathUtility.RemoveTrailingSlash(virtualPath)));
                        }
                    }

                    virtualPathCache[virtualPath] = cachedDirectory;
                }

                return cachedDirectory;
            }
        }

        /// <summary>
        /// Base class for the tree's directories. Subclasses override VirtualDirectories or
        /// VirtuaFiles, both of which are empty by default, and Children lists directories before
        /// files.
        /// </summary>
        private abstract class WorkflowVirtualDirectoryBase : VirtualDirectory
        {
            internal WorkflowVirtualDirectoryBase(string virtualPath)
                : base(virtualPath)
            { }

            public sealed override System.Collections.IEnumerable Children
            {
                get
                {
                    var list = new List<VirtualFileBase>();

                    foreach (var dir in VirtualDirectories)
                    {
                        list.Add(dir);
                    }

                    foreach (var file in VirtuaFiles)
                    {
                        list.Add(file);
                    }

                    return list;
                }
            }

            public sealed override System.Collections.IEnumerable Directories
            {
                get { return VirtualDirectories; }
            }

            public sealed override System.Collections.IEnumerable Files
            {
                get { return VirtuaFiles; }
            }

            protected virtual IEnumerable<WorkflowVirtualDirectoryBase> VirtualDirectories
            {
                get { return new WorkflowVirtualDirectoryBase[0]; }
            }

            protected virtual IEnumerable<WorkflowVirtualFile> VirtuaFiles
            {
                get { return new WorkflowVirtualFile[0]; }
            }

            /// <summary>
            /// A linear, case-insensitive search by full path: each child's path, with its trailing
            /// slash removed, is compared against VirtualPath combined with name. Each call
            /// enumerates Children again, which rebuilds the child objects.
            /// </summary>
            public virtual VirtualFileBase GetChildren(string name)
            {
                var virtualPath = VirtualPathUtility.Combine(VirtualPath, name);
                var children = Children;
                foreach (VirtualFileBase child in children)
                {
                    if (string.Compare(VirtualPathUtility.RemoveTrailingSlash(child.VirtualPath), virtualPath, true) == 0)
                    {
                        return child;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// A leaf node that only carries its Workflow; its content can't be opened.
        /// </summary>
        private class WorkflowVirtualFile : VirtualFile
        {
            private Workflow workflow;

            internal WorkflowVirtualFile(Workflow workflow, string virtualPath)
                : base(virtualPath)
            {
                this.workflow = workflow;
            }

            internal Workflow Workflow
            {
                get { return workflow; }
            }

            public override Stream Open()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Marks the {active} entry; OnFileSelected tests for this type to decide whether to send
        /// the space id.
        /// </summary>
        private class ActiveWorkflowVirtualFile : WorkflowVirtualFile
        {
            private WorkflowSpace workflowSpace;

            internal ActiveWorkflowVirtualFile(WorkflowSpace workflowSpace, Workflow workflow, string virtualPath)
                : base(workflow, virtualPath)
            {
                this.workflowSpace = workflowSpace;
            }

            internal WorkflowSpace WorkflowSpace
            {
                get { return workflowSpace; }
            }
        }

        private sealed class WorkflowSpaceVirtualDirectory : WorkflowVirtualDirectoryBase
        {
            private WorkflowSpace workflowSpace;

            internal WorkflowSpaceVirtualDirectory(WorkflowSpace workflowSpace, string virtualPath)
                : base(virtualPath)
            {
                this.workflowSpace = workflowSpace;
            }

            /// <summary>
            /// The active entry comes first, when the space has one, under the fixed name
            /// {active}.sqwf; after it comes one entry per workflow, named by its escaped name plus
            /// .sqwf.
            /// </summary>
            protected override IEnumerable<WorkflowVirtualFile> VirtuaFiles
            {
                get
                {
                    var activeWorkflow = workflowSpace.ActiveWorkflow;
                    if (activeWorkflow != null)
                    {
                        yield return new ActiveWorkflowVirtualFile(workflowSpace, activeWorkflow, VirtualPathUtility.Combine(VirtualPath, "{active}.sqwf"));
                    }

                    foreach (var workflow in workflowSpace.Workflows)
                    {
                        yield return new WorkflowVirtualFile(workflow, VirtualPathUtility.Combine(VirtualPath, VirtualPathUtilityEx.EscapeName(workflow.Name) + ".sqwf"));
                    }
                }
            }
        }

        private sealed class WorkflowRootVirtualDirectory : WorkflowVirtualDirectoryBase
        {
            internal WorkflowRootVirtualDirectory(string virtualPath)
                : base(virtualPath)
            { }

            /// <summary>
            /// One directory per workflow space, named by the space's escaped name and rebuilt from
            /// the definition service on each access. It yields nothing when the engine or the
            /// definition service is absent.
            /// </summary>
            protected override IEnumerable<WorkflowVirtualDirectoryBase> VirtualDirectories
            {
                get
                {
                    var engine = WorkflowRuntime.Engine;
                    if (engine != null)
                    {
                        var workflowDefinitionService = engine.GetService<IWorkflowDefinitionService>();
                        if (workflowDefinitionService != null)
                        {
                            foreach (var workflowSpace in workflowDefinitionService.WorkflowSpaces)
                            {
                                yield return new WorkflowSpaceVirtualDirectory(workflowSpace, VirtualPathUtility.Combine(VirtualPath, VirtualPathUtilityEx.EscapeName(workflowSpace.Name)));
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
