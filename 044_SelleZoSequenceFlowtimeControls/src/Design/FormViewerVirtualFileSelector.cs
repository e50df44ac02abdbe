/*
 * A folder-browsing picker that lets the user move through the virtual file system under the forms
 * root path and place a form's path in a text box. Each handler sets the per-request currentPath
 * field and then calls BindVirtualPathItems. That method resolves the path, stops if it lies
 * outside the root, lists the folder into the list view and saves the listed folder as
 * CurrentLocation in view state. Going up one level starts from that saved location, because
 * currentPath starts at the root again on every request. The first render seeds everything from
 * InitialPath once, guarded by the Initialized flag.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls.Design
{
    /// <summary>
    /// Creates a window with folder hierarchy similar to the Sharepoint's form picker.
    /// </summary>
    public class FormViewerVirtualFileSelector : UserControl
    {

        /// <summary>
        /// Gets or sets a value indicating whether the selector has been initialized.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>(nameof(Initialized)); }
            set { ViewState.Set<bool>(nameof(Initialized), value); }
        }

        /// <summary>
        /// Gets or sets the start path. If no path is specified, the combination of WebSite path + AspFormsRuntime.RootPath is used.
        /// </summary>
        public string InitialPath
        {
            // When unset, this falls back to the forms root path, and CurrentLocation falls back
            // to this, so a control with no settings starts browsing at the root.
            get { return ViewState.Get(nameof(InitialPath), AspFormsRuntime.RootPath); }
            set { ViewState.Set<string>(nameof(InitialPath), value); }
        }

        /// <summary>
        /// Gets or sets the current location
        /// </summary>
        public string CurrentLocation
        {
            // Kept across postbacks. BindVirtualPathItems sets it to the folder it actually
            // listed, and the text box change handler replaces it with whatever was typed.
            get { return ViewState.Get(nameof(CurrentLocation), InitialPath); }
            set { ViewState.Set<string>(nameof(CurrentLocation), value); }
        }

        /// <summary>
        /// Gets the selected path.
        /// </summary>
        public string SelectedPath
        {
            // Read straight from the text box, so it holds typed text as well as paths that were
            // picked from the list.
            get { return this.FormVirtualPathTextBox.Text; }
        }

        /// <summary>Handles the PreRender event.</summary>
        /// <param name="e">The event args.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Page.ClientScript.RegisterClientScriptInclude("jquery182minjs", PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-1.8.2.min.js");

            // The first listing and the window setup run only once. Later requests rely on view
            // state and on the list view's own state.
            if (!Initialized)
            {
                // Seeds both the text box and the browsing position from InitialPath before the
                // first listing.
                FormVirtualPathTextBox.Text = AntiXss.HtmlEncode(InitialPath);
                this.currentPath = InitialPath;
                this.BindVirtualPathItems();

                VirtualPathWindow.Behaviors = WindowBehaviors.Move | WindowBehaviors.Close;
                VirtualPathWindow.VisibleStatusbar = false;
                this.FolderUpImageButton.ImageUrl = Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.upOneLevel.png");

                Initialized = true;
            }

            // Unlike the guarded block above, this runs on every render, so the window is tied to
            // the button and the stylesheet link is added to the header each time.
            VirtualPathWindow.OpenerElementID = openVirtualPathWindowButton.ClientID;
            HtmlGenericControl linkControl = new HtmlGenericControl("link");
            linkControl.ID = "FormViewerEditorStyle";
            linkControl.Attributes.Add("type", "text/css");
            linkControl.Attributes.Add("rel", "stylesheet");
            linkControl.Attributes.Add("href", Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Styles.FormViewerVirtualFileSelector.css"));

            Page.Header.Controls.Add(linkControl);


        }

        /// <summary>
        /// Fills one row per child. It sets an icon, an "IsDirectory|VirtualPath" argument that
        /// OnFileSystemListViewItemCommand reads back, the encoded name, and a highlight when the
        /// row is the current path.
        /// </summary>
        protected void OnFileSystemListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            RadListViewDataItem dataItem = e.Item as RadListViewDataItem;

            if (dataItem != null)
            {
                VirtualFileBase file = (VirtualFileBase)dataItem.DataItem;

                HyperLink itemHyperLink = (HyperLink)e.Item.FindControl("FileSystemItemHyperLink");
                Label itemLabel = (Label)e.Item.FindControl("FileSystemItemLabel");
                Image itemImage = (Image)e.Item.FindControl("FileSystemItemImage");
                HiddenField hiddenFileValue = (HiddenField)e.Item.FindControl("FileSystemItemHidden");
                Button itemSelectButton = (Button)e.Item.FindControl("FileSystemItemSelectButton");

                itemImage.ImageUrl = GetImageUrl(file);
                // For a folder "/Forms/Sales/" this gives "True|/Forms/Sales/", the text that
                // Boolean.Parse later reads back.
                itemSelectButton.CommandArgument = String.Format(CultureInfo.InvariantCulture, "{0}|{1}", file.IsDirectory, file.VirtualPath);
                hiddenFileValue.Value = String.Format(CultureInfo.InvariantCulture, "{0}|{1}", file.IsDirectory, file.VirtualPath);
                itemLabel.Text = AntiXss.HtmlEncode(file.Name);

                // currentPath here is the value that the handler triggering the bind set just
                // before it.
                if (currentPath.Equals(file.VirtualPath, StringComparison.OrdinalIgnoreCase))
                    itemHyperLink.CssClass = "selectedItem";
            }
        }

        protected void OnFolderUpImageButtonClick(object sender, ImageClickEventArgs e)
        {
            // The field starts at the root on each request, so the folder on screen is recovered
            // from view state.
            currentPath = CurrentLocation;
            // Climbs only from inside the root and never above it. At the root itself the click
            // does nothing.
            if (currentPath.StartsWith(AspFormsRuntime.RootPath, StringComparison.OrdinalIgnoreCase) && currentPath != AspFormsRuntime.RootPath)
            {
                // Example: "/Forms/Sales/" ends with a slash, so the last slash (index 12) is
                // skipped and the search from index 11 finds index 6. Substring(0, 7) then gives
                // "/Forms/".
                int lastSlash = currentPath.LastIndexOf('/');
                if (currentPath.EndsWith("/", StringComparison.OrdinalIgnoreCase) && lastSlash > 0)
                    lastSlash = currentPath.LastIndexOf('/', lastSlash - 1);

                // A lastSlash of 0 means only the leading slash is left, so no parent is taken.
                if (lastSlash > 0)
                {

                    currentPath = currentPath.Substring(0, lastSlash + 1);
                    this.BindVirtualPathItems();
                }
            }
        }

        protected void OnFileSystemListViewItemCommand(object sender, Rad.Web.UI.RadListViewCommandEventArgs e)
        {
            if (e.CommandName == "ItemSelected")
            {
                string[] parameters = e.CommandArgument.ToString().Split(new Char[] { '|' });

                bool isDirectory = Boolean.Parse(parameters[0]);
                string path = parameters[1];

                // Picking a file changes nothing here. Only directories change the listing.
                this.Open(isDirectory, path);

            }
        }

        protected void OnFormVirtualPathTextBoxTextChanged(object sender, EventArgs e)
        {
            // The next up-level click starts from this typed text.
            CurrentLocation = FormVirtualPathTextBox.Text;
        }

        /// <summary>
        /// Provide image based on file extension
        /// </summary>
        private string GetImageUrl(VirtualFileBase fileItem)
        {
            // Folders always get the folder icon. Files are matched on their dotted extension,
            // with case counting, and unmatched files get the default icon.
            if (fileItem.IsDirectory)
                return Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.folder.png");

            switch (VirtualPathUtility.GetExtension(fileItem.VirtualPath))
            {
                case ".ascx":
                    return Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.ascx.png");
                case ".aspx":
                    return Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.aspx.png");
                case ".sqeml":
                    return Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.sqeml.png");
                default:
                    return Page.ClientScript.GetWebResourceUrl(typeof(FormViewerVirtualFileSelector), "SelleZo.Sequence.Flowtime.Controls.Resources.Images.defaultextension.png");
            }
        }

        /// <summary>
        /// Opens the given path when it is a directory
        /// </summary>
        private void Open(Boolean isDirectory, string path)
        {
            if (isDirectory)
            {
                currentPath = path;
                this.BindVirtualPathItems();
            }
        }

        /// <summary>
        /// Binds the contents of the current directory to the list view
        /// </summary>
        private void BindVirtualPathItems()
        {
            // Two copies of the resolved path are kept. localPath may be narrowed to its folder,
            // while localTextPath keeps the original so the code can later test whether a file was
            // named.
            string localPath = null;
            string localTextPath = null;
            // App-relative ("~/...") and absolute paths are made absolute. Anything else is taken
            // as relative to the forms root.
            if (VirtualPathUtility.IsAppRelative(currentPath) || VirtualPathUtility.IsAbsolute(currentPath))
            {
                localPath = VirtualPathUtility.ToAbsolute(currentPath);
                localTextPath = VirtualPathUtility.ToAbsolute(currentPath);
            }
            else
            {
                localPath = VirtualPathUtility.Combine(AspFormsRuntime.RootPath, currentPath);
                localTextPath = VirtualPathUtility.Combine(AspFormsRuntime.RootPath, currentPath);
            }

            // For a path outside the root, the listing, the text box and CurrentLocation are all
            // left as they were.
            if (!IsUnderRootPath(localPath))
            {
                return;
            }

            // A path that names a file lists the folder that contains it.
            if (virtualPathProvider.FileExists(localPath))
            {
                localPath = VirtualPathUtility.GetDirectory(localPath);
            }

            if (virtualPathProvider.DirectoryExists(localPath))
            {
                var parent = virtualPathProvider.GetDirectory(localPath);

                // Paths longer than 100 characters show the first 47 and last 47 characters with
                // "..." between, 97 in all. The tooltip keeps the full path.
                LookinTextBox.Text = parent.VirtualPath.Length > 100 ? parent.VirtualPath.Substring(0, 47) + "..." + parent.VirtualPath.Substring(parent.VirtualPath.Length - 47) : parent.VirtualPath;
                LookinTextBox.ToolTip = parent.VirtualPath;

                CurrentLocation = parent.VirtualPath;

                this.FileSystemListView.DataSource = GetChildren(parent);
                this.FileSystemListView.DataBind();

                // The path is copied to the text box only when it named an existing file, so
                // browsing folders leaves the chosen file in place.
                if (virtualPathProvider.FileExists(localTextPath))
                {
                    FormVirtualPathTextBox.Text = currentPath;
                }
            }
        }

        /// <summary>
        /// Determines whether a virtual path lies within the forms root path
        /// </summary>
        private static bool IsUnderRootPath(string virtualPath)
        {
            // Both paths get a trailing slash, so with root "/Forms/" the path "/Forms" matches
            // but "/FormsOld/" does not.
            string root = VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(AspFormsRuntime.RootPath));
            string path = VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(virtualPath));
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the sub directories and files of a directory, each ordered by name
        /// </summary>
        private static IEnumerable<VirtualFileBase> GetChildren(VirtualDirectory virtualDirectory)
        {
            List<VirtualFileBase> vFiles = new List<VirtualFileBase>();

            // Folders come first, then files, each sorted by name. Folders whose path contains
            // "{active}" are left out.
            foreach (var virtualDir in virtualDirectory.Directories.Cast<VirtualDirectory>().Where(d => !d.VirtualPath.Contains("{active}")).OrderBy(v => v.Name))
                vFiles.Add(virtualDir);

            foreach (var virtualFile in virtualDirectory.Files.Cast<VirtualFile>().OrderBy(v => v.Name))
                vFiles.Add(virtualFile);

            return vFiles;
        }

        protected void OnFormVirtualPathButtonClick(object sender, EventArgs e)
        {
            // Lists the typed path, then registers a startup script that calls openRadWindow, so
            // the window shows the result after the postback.
            currentPath = FormVirtualPathTextBox.Text;
            this.BindVirtualPathItems();

            string js = "openRadWindow();";
            ScriptManager.RegisterStartupScript(Page, typeof(Control), "openRadWindow" + ClientID, js, true);
        }


        #region Private members

        /// <summary>
        /// These fields are created again on every request. Only view state carries the location
        /// across postbacks.
        /// </summary>
        private VirtualPathProvider virtualPathProvider = AspFormsRuntime.VirtualPathProvider;

        private string currentPath = AspFormsRuntime.RootPath;

        protected TextBox FormVirtualPathTextBox;

        protected Button FormVirtualPathButton;

        protected HtmlInputButton openVirtualPathWindowButton;

        protected RadWindow VirtualPathWindow;

        protected UpdatePanel FileSystemUpdatePanel;

        protected System.Web.UI.WebControls.Label PathLabelLabel;

        protected TextBox LookinTextBox;

        protected ImageButton FolderUpImageButton;

        protected RadListView FileSystemListView;

        #endregion
    }
}
