/*
 * Browses the folders and files of a VirtualPathProvider and lets the user pick a file. Settings
 * and the shown location are kept in ViewState, while the currentPath field only holds the path
 * being shown or picked during one request. The first render binds InitialPath, or BaseUrl if that
 * path does not exist. After that, item clicks, the up button and a debounced search box post back
 * and call BindControls. BindControls resolves a path to a directory, lists its children through
 * GetChildren and fills the path and file name boxes. Picking a file fills the file name box and
 * raises FileSelected with a path made relative by PathDifference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
    public class OpenFile : UserControl
    {
        #region Fields

        /// <summary>
        /// Sentinel sent to the icon handler in place of an extension for directories.
        /// FileIconByExtensionHandler compares against this same constant to return a folder icon.
        /// </summary>
        internal const string FolderExtension = "Folder|Folder";

        #endregion

        #region Protected Controls

        protected Panel lookInPanel;
        protected UpdatePanel LookinUpdatePanel;
        protected Label lblPath;
        protected TextBox txtPath;
        protected ImageButton ibtngoUp;
        protected UpdatePanel SearchUpdatePanel;
        protected TextBox SearchInFolderTextBox;
        protected UpdatePanel FilterListUpdatePanel;
        protected DataList dlFilesAndFolders;
        protected UpdatePanel FileNameUpdatePanel;
        protected Label lblFileName;
        protected TextBox txtFileName;

        #endregion

        #region Public Events

        public event EventHandler<FileSelectedEventArgs> FileSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Held in a field, not ViewState, so a replacement provider must be set again on every
        /// request. Every existence check and listing goes through it.
        /// </summary>
        private VirtualPathProvider virtualPathProvider = AspFormsRuntime.VirtualPathProvider;

        [Browsable(false)]
        public VirtualPathProvider VirtualPathProvider
        {
            get { return this.virtualPathProvider; }
            set { this.virtualPathProvider = value; }
        }

        /// <summary>
        /// Reads as empty when unset. The setter rebuilds ExtensionPattern only when the value
        /// differs from the stored one, which keeps the two in step.
        /// </summary>
        public string Filter
        {
            get { return (string)(this.ViewState["Filter"] ?? string.Empty); }
            set
            {
                if (value != (string)this.ViewState["Filter"])
                {
                    this.ViewState["Filter"] = value;
                    ExtensionPattern = CreateExtensionPattern(value);
                }
            }
        }

        /// <summary>
        /// Fallback chain: CurrentLocation falls back to InitialPath, which falls back to RootPath,
        /// which falls back to AspFormsRuntime.RootPath. An empty string counts as unset at each
        /// step.
        /// </summary>
        public string RootPath
        {
            get
            {
                if (string.IsNullOrEmpty((string)this.ViewState["RootPath"]))
                {
                    return AspFormsRuntime.RootPath;
                }
                return (string)this.ViewState["RootPath"];
            }
            set { this.ViewState["RootPath"] = value; }
        }

        public string InitialPath
        {
            get
            {
                if (string.IsNullOrEmpty((string)this.ViewState["InitialPath"]))
                {
                    return this.RootPath;
                }
                return (string)this.ViewState["InitialPath"];
            }
            set { this.ViewState["InitialPath"] = value; }
        }

        /// <summary>
        /// Empty when unset. When empty, item and selection paths are made relative to RootPath.
        /// When set, they are made relative to BaseUrl, and relative input paths are combined with
        /// it.
        /// </summary>
        public string BaseUrl
        {
            get
            {
                if (string.IsNullOrEmpty((string)this.ViewState["BaseUrl"]))
                {
                    return string.Empty;
                }
                return (string)this.ViewState["BaseUrl"];
            }
            internal set { this.ViewState["BaseUrl"] = value; }
        }

        /// <summary>
        /// Carries the shown folder across postbacks. BindControls writes it after a successful
        /// listing, and GoUpButtonClick and Open read it.
        /// </summary>
        public string CurrentLocation
        {
            get
            {
                if (string.IsNullOrEmpty((string)this.ViewState["CurrentLocation"]))
                {
                    return this.InitialPath;
                }
                return (string)this.ViewState["CurrentLocation"];
            }
            protected set { this.ViewState["CurrentLocation"] = value; }
        }

        /// <summary>
        /// A missing value reads as true, matching DefaultValue. ShowFileExtensions and
        /// LookInVisible follow the same pattern.
        /// </summary>
        [DefaultValue(true)]
        public bool UserSystemNativeImages
        {
            get { object value = this.ViewState["UserSystemNativeImages"]; return value == null || (bool)value; }
            set { this.ViewState["UserSystemNativeImages"] = value; }
        }

        [DefaultValue(true)]
        public bool ShowFileExtensions
        {
            get { object value = this.ViewState["ShowFileExtensions"]; return value == null || (bool)value; }
            set { this.ViewState["ShowFileExtensions"] = value; }
        }

        /// <summary>
        /// Full virtual paths to hide from listings, compared case-insensitively. Null or empty
        /// hides nothing.
        /// </summary>
        [TypeConverterAttribute(typeof(StringArrayConverter))]
        public string[] ExcludePaths
        {
            get { return (string[])this.ViewState["ExcludePaths"]; }
            set { this.ViewState["ExcludePaths"] = value; }
        }

        [DefaultValue(true)]
        public bool LookInVisible
        {
            get { object value = this.ViewState["LookInVisible"]; return value == null || (bool)value; }
            set { this.ViewState["LookInVisible"] = value; }
        }

        /// <summary>
        /// Null when Filter is empty, which lets every file through GetChildren.
        /// </summary>
        private Regex ExtensionPattern
        {
            get { return (Regex)this.ViewState["ExtensionPattern"]; }
            set { this.ViewState["ExtensionPattern"] = value; }
        }

        public string FileNameTitle
        {
            get
            {
                return lblFileName.Text;
            }
            set
            {
                lblFileName.Text = value;
            }
        }

        /// <summary>
        /// The file name box as it currently stands: filled by BindControls or Open, and possibly
        /// edited by the user.
        /// </summary>
        public string SelectedFileName
        {
            get
            {
                return txtFileName.Text;
            }
        }

        #endregion

        #region Form Code

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handlers added in code are not restored on postback, so they are wired on every
            // request.
            this.SearchInFolderTextBox.TextChanged += new EventHandler(this.SearchInFolderTextBoxTextChanged);
            this.ibtngoUp.Click += new ImageClickEventHandler(this.GoUpButtonClick);
        }

        private void SearchInFolderTextBoxTextChanged(object sender, EventArgs e)
        {
            // GetChildren reads the search box, so rebinding the same location applies the new
            // search text.
            this.BindControls(this.CurrentLocation);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only the first request binds here. Later requests bind from their event handlers.
            if (!IsPostBack)
            {
                this.lookInPanel.Visible = this.LookInVisible;

                currentPath = this.InitialPath;

                // Falls back to BaseUrl when the initial path names neither a file nor a folder.
                if (!this.IsFileAndFolderExists(currentPath))
                {
                    currentPath = this.BaseUrl;
                }

                this.BindControls(currentPath);
            }

            // Client script that debounces the search box. Each change, keyup or clipboard event
            // restarts a 500 ms timer, and when the timer fires the box posts back, raising
            // TextChanged. Braces are doubled because AppendFormat treats single braces as
            // placeholders.
            var js = new StringBuilder();
            js.AppendFormat(@"var searchTimeout;

                        $(function () {{
                            $(""#{0}"").on(""change keyup copy paste cut"", OnValueChanged);
                        }});

                        function OnValueChanged() {{
                            if (searchTimeout) {{
                                clearTimeout(searchTimeout);
                                searchTimeout = null;
                            }}

                            searchTimeout = setTimeout(function () {{
                                {1}
                                clearTimeout(searchTimeout);
                            }}, 500);
                        }}", this.SearchInFolderTextBox.ClientID, this.Page.ClientScript.GetPostBackEventReference(this.SearchInFolderTextBox, string.Empty));

            // Registered against the update panel so the script is sent again whenever that panel
            // refreshes in a partial postback.
            ScriptManager.RegisterStartupScript(this.SearchUpdatePanel, this.SearchUpdatePanel.GetType(), "search", js.ToString(), true);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reset to AspFormsRuntime.RootPath on every request. ItemDataBound compares each item
        /// against it to mark the selected one.
        /// </summary>
        private string currentPath = AspFormsRuntime.RootPath;

        /// <summary>
        /// Example: with RootPath "/site/" and a path "/site/docs/a.aspx" that names a file, the
        /// directory becomes "/site/docs/" and CurrentLocation is set to it. The path box then
        /// shows "docs/", and the file name box gets the URL-decoded path. If the resolved
        /// directory does not exist, nothing changes.
        /// </summary>
        private void BindControls(string path)
        {
            string filePath = null;
            string directoryPath = null;

            this.InitFileAndDirectoryPath(path, out filePath, out directoryPath);

            // Check if current path is file path
            // if it is then get directory path for data binding of DataList
            if (virtualPathProvider.FileExists(directoryPath))
            {
                directoryPath = VirtualPathUtility.GetDirectory(directoryPath);
            }

            // If current path is directory path then bind DataList
            if (virtualPathProvider.DirectoryExists(directoryPath))
            {
                VirtualDirectory directory = virtualPathProvider.GetDirectory(directoryPath);

                CurrentLocation = directory.VirtualPath;
                // Removes every occurrence of RootPath and URL-decodes the rest, so the box shows
                // the location relative to the root.
                txtPath.Text = HttpUtility.UrlDecode(directory.VirtualPath.Replace(RootPath, string.Empty));

                this.dlFilesAndFolders.DataSource = GetChildren(directory);
                this.dlFilesAndFolders.DataBind();

                // filePath is the resolved path before any move to its directory, so the name box
                // is filled only when the given path was a file.
                if (virtualPathProvider.FileExists(filePath))
                {
                    if (this.ShowFileExtensions)
                    {
                        txtFileName.Text = HttpUtility.UrlDecode(path);
                    }
                    else
                    {
                        // Without extensions, the extension's length is cut from the end:
                        // "/site/docs/My%20Form.aspx" becomes "/site/docs/My Form".
                        txtFileName.Text = HttpUtility.UrlDecode(path.Substring(0, path.Length - VirtualPathUtility.GetExtension(path).Length));
                    }
                }
            }
        }

        /// <summary>
        /// Both outputs always get the same value. App-relative ("~/x") and absolute ("/x") paths
        /// are made absolute. Anything else is combined with BaseUrl, so with BaseUrl
        /// "/site/forms/" the path "a/b.aspx" becomes "/site/forms/a/b.aspx".
        /// </summary>
        private void InitFileAndDirectoryPath(string path, out string filePath, out string directoryPath)
        {
            filePath = null;
            directoryPath = null;

            if (VirtualPathUtility.IsAppRelative(path) || VirtualPathUtility.IsAbsolute(path))
            {
                directoryPath = VirtualPathUtility.ToAbsolute(path);
                filePath = VirtualPathUtility.ToAbsolute(path);
            }
            else
            {
                directoryPath = VirtualPathUtility.Combine(this.BaseUrl, path);
                filePath = VirtualPathUtility.Combine(this.BaseUrl, path);
            }
        }

        /// <summary>
        /// True when the resolved path names an existing file or an existing directory.
        /// </summary>
        private bool IsFileAndFolderExists(string path)
        {
            string filePath = null;
            string directoryPath = null;

            this.InitFileAndDirectoryPath(path, out filePath, out directoryPath);

            if (virtualPathProvider.FileExists(directoryPath) == false && virtualPathProvider.DirectoryExists(directoryPath) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists folders first, then files, each group sorted by Name. A non-empty search keeps
        /// only names whose lowercased, URL-decoded form contains the lowercased search text.
        /// ExcludePaths applies to both groups, but the extension pattern applies only to files, so
        /// Filter never hides a folder.
        /// </summary>
        private IEnumerable<VirtualFileBase> GetChildren(VirtualDirectory virtualDirectory)
        {
            List<VirtualFileBase> children = new List<VirtualFileBase>();

            string search = SearchInFolderTextBox.Text;

            IEnumerable<VirtualDirectory> foldersUnSorted;
            IEnumerable<VirtualFile> filesUnSorted;

            if (!string.IsNullOrEmpty(SearchInFolderTextBox.Text))
            {
                foldersUnSorted = from d in virtualDirectory.Directories.Cast<VirtualDirectory>()
                                  where HttpUtility.UrlDecode(d.Name.ToLower()).Contains(search.ToLower())
                                  select d;

                filesUnSorted = from f in virtualDirectory.Files.Cast<VirtualFile>()
                                where HttpUtility.UrlDecode(f.Name.ToLower()).Contains(search.ToLower())
                                select f;
            }
            else
            {
                foldersUnSorted = from d in virtualDirectory.Directories.Cast<VirtualDirectory>()
                                   select d;

                filesUnSorted = from f in virtualDirectory.Files.Cast<VirtualFile>()
                                   select f;
            }

            // orderby on strings uses the default comparer, which is culture-sensitive.
            var folders = from v in foldersUnSorted
                          orderby v.Name
                          select v;

            foreach (VirtualDirectory directory in folders)
            {
                if (this.ExcludePaths == null || this.ExcludePaths.Length == 0 || Array.Exists(this.ExcludePaths, p => StringComparer.InvariantCultureIgnoreCase.Equals(p, directory.VirtualPath)) == false)
                {
                    children.Add(directory);
                }
            }

            var files = from v in filesUnSorted
                      orderby v.Name
                      select v;

            foreach (VirtualFile file in files)
            {
                bool isMatched = true;
                if (this.ExtensionPattern != null)
                {
                    // The pattern is tested against the full virtual path, but each alternative is
                    // anchored at the end, so only the ending decides.
                    isMatched = this.ExtensionPattern.IsMatch(file.VirtualPath);
                }

                if (isMatched)
                {
                    if (this.ExcludePaths == null || this.ExcludePaths.Length == 0 || Array.Exists(this.ExcludePaths, p => StringComparer.InvariantCultureIgnoreCase.Equals(p, file.VirtualPath)) == false)
                    {
                        children.Add(file);
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Splits a semicolon list into alternatives anchored at the end of the path, matched
        /// case-insensitively. Example: " *.aspx;.ascx; " trims to "*.aspx;.ascx" and gives
        /// "(.*\.aspx$)|(.\.ascx$)". The leading "." in each alternative is a regex wildcard, so
        /// ".ascx" needs at least one character before the extension. An empty filter gives null.
        /// </summary>
        private Regex CreateExtensionPattern(string filter)
        {
            Regex extensionPattern = null;

            if (string.IsNullOrEmpty(filter) == false)
            {
                string[] filters = filter.Trim().Trim(';').Split(';');

                for (var i = 0; i < filters.Length; i++)
                {
                    filters[i] = string.Format("(.{0}$)", filters[i].Replace(".", @"\."));
                }

                extensionPattern = new Regex(string.Join("|", filters), RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            }

            return extensionPattern;
        }

        /// <summary>
        /// Runs for each list item. The button's command argument carries "IsDirectory|full virtual
        /// path" for ItemCommand. The hidden field carries the same flag with the URL-decoded path
        /// relative to BaseUrl, or to RootPath when BaseUrl is empty.
        /// </summary>
        protected void dlFilesAndFolders_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.SelectedItem)
            {
                VirtualFileBase virtualFile = (VirtualFileBase)e.Item.DataItem;

                Image imgItemName = e.Item.FindControl<Image>("imgItemName");
                Label lblItemName = e.Item.FindControl<Label>("lblItemName");
                Button btnItemName = e.Item.FindControl<Button>("btnItemName");
                HiddenField hfItemArguments = e.Item.FindControl<HiddenField>("hfItemArguments");
                HyperLink hlItemName = e.Item.FindControl<HyperLink>("hlItemName");

                string url = null;
                if (this.BaseUrl == string.Empty)
                {
                    url = PathDifference(RootPath, virtualFile.VirtualPath);
                }
                else
                {
                    url = PathDifference(BaseUrl, virtualFile.VirtualPath);
                }

                string decoded = Server.UrlDecode(url);

                btnItemName.CommandArgument = string.Format("{0}|{1}", virtualFile.IsDirectory, virtualFile.VirtualPath);

                imgItemName.ImageUrl = GetImageUrl(virtualFile);

                if (!virtualFile.IsDirectory && !ShowFileExtensions)
                {
                    // URL-decoded first, then HTML-encoded, so the name is shown as text rather
                    // than read as markup.
                    lblItemName.Text = AntiXss.HtmlEncode(Server.UrlDecode(System.IO.Path.GetFileNameWithoutExtension(virtualFile.Name)));
                    // For files shown without extensions, the hidden path drops its extension the
                    // same way the label does.
                    hfItemArguments.Value = string.Format("{0}|{1}", virtualFile.IsDirectory, decoded.Substring(0, decoded.Length - VirtualPathUtility.GetExtension(decoded).Length));
                }
                else
                {
                    lblItemName.Text = AntiXss.HtmlEncode(Server.UrlDecode(virtualFile.Name));
                    hfItemArguments.Value = string.Format("{0}|{1}", virtualFile.IsDirectory, decoded);
                }

                // Highlights the item whose relative path equals currentPath, ignoring case.
                if (this.currentPath.Equals(url, StringComparison.OrdinalIgnoreCase))
                {
                    hlItemName.CssClass = "selectedItem";
                }
            }
        }

        protected void dlFilesAndFolders_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "ItemClicked")
            {
                // Splits the "True|/path" argument written in ItemDataBound. bool.Parse accepts
                // the "True" or "False" produced by bool.ToString.
                string[] arguments = e.CommandArgument.ToString().Split('|');
                HyperLink hlItemName = e.Item.FindControl<HyperLink>("hlItemName");
                hlItemName.CssClass = "selectedItem";

                bool isDirectory = bool.Parse(arguments[0]);
                string path = arguments[1];

                Open(isDirectory, path);
            }
        }

        /// <summary>
        /// Clears the search and moves up one folder, but never above RootPath. Example:
        /// "/site/docs/sub/" ends with "/", so the search skips its last slash at index 14 and
        /// finds index 10, giving "/site/docs/". At RootPath, or outside it, nothing happens.
        /// </summary>
        protected void GoUpButtonClick(object sender, ImageClickEventArgs e)
        {
            this.SearchInFolderTextBox.Text = string.Empty;
            currentPath = this.CurrentLocation;

            if (currentPath.StartsWith(RootPath) && currentPath != RootPath)
            {
                int index = currentPath.LastIndexOf('/');
                if (currentPath.EndsWith("/") && index > 0)
                {
                    index = currentPath.LastIndexOf('/', index - 1);
                }

                if (index > 0)
                {
                    currentPath = currentPath.Substring(0, index + 1);
                    BindControls(currentPath);
                }
            }
        }

        /// <summary>
        /// Public, so a host can navigate or select from code. A directory is listed in place. For
        /// a file, the location stays, the file name box gets the decoded relative path (without
        /// its extension if ShowFileExtensions is false), and FileSelected is raised.
        /// </summary>
        public void Open(bool isDirectory, string path)
        {
            this.SearchInFolderTextBox.Text = string.Empty;

            if (isDirectory)
            {
                currentPath = path;
                BindControls(currentPath);
            }
            else
            {
                currentPath = this.CurrentLocation;
                string decoded = null;

                if (this.BaseUrl == string.Empty)
                {
                    decoded = PathDifference(RootPath, path);
                }
                else
                {
                    decoded = PathDifference(BaseUrl, path);
                }

                if (this.ShowFileExtensions)
                {
                    txtFileName.Text = HttpUtility.UrlDecode(decoded);
                }
                else
                {
                    txtFileName.Text = HttpUtility.UrlDecode(decoded.Substring(0, decoded.Length - VirtualPathUtility.GetExtension(decoded).Length));
                }

                // The event receives the relative path before URL-decoding, unlike the text box.
                OnFileSelected(new FileSelectedEventArgs(decoded));
            }
        }

        /// <summary>
        /// Raising the event through a protected virtual method lets a subclass react without
        /// subscribing.
        /// </summary>
        protected virtual void OnFileSelected(FileSelectedEventArgs args)
        {
            if (FileSelected != null)
            {
                FileSelected(this, args);
            }
        }

        /// <summary>
        /// With native images, folders send FolderExtension and files send their extension,
        /// URL-encoded, to FileIconByExtensionHandler. Otherwise fixed images are used. The switch
        /// matches exactly, so ".ASPX" or a file with no extension gets the default image.
        /// </summary>
        private string GetImageUrl(VirtualFileBase item)
        {
            string extension = null;

            if (item.IsDirectory)
            {
                extension = FolderExtension;
            }
            else
            {
                extension = VirtualPathUtility.GetExtension(item.VirtualPath);
            }

            if (this.UserSystemNativeImages)
            {
                return "~/Web/UI/Common/UserControls/FileIconByExtensionHandler.ashx?extension=" + this.Server.UrlEncode(extension);
            }
            else
            {
                if (item.IsDirectory)
                {
                    return "~/Web/UI/Resources/Images/WebControls/folder.png";
                }

                if (extension != null)
                {
                    switch (extension)
                    {
                        case ".ascx":
                            return "~/Web/UI/Resources/Images/WebControls/ascx.png";
                        case ".aspx":
                            return "~/Web/UI/Resources/Images/WebControls/aspx.png";
                        case ".sqeml":
                            return "~/Web/UI/Resources/Images/WebControls/sqeml.png";
                        case ".sqsln":
                            return "~/Web/UI/Resources/Images/WebControls/sqsln.png";
                    }
                }

                return "~/Web/UI/Resources/Images/WebControls/defaultextension.png";
            }
        }

        /// <summary>
        /// Returns path2 relative to path1, comparing characters case-insensitively. With path1
        /// "/site/forms/" and path2 "/site/forms/a/b.aspx", all of path1 matches and the result is
        /// "a/b.aspx". With path2 "/site/other/x.aspx", the match stops at index 6 and the last
        /// common slash is at 5. The one slash left in path1 adds "../", giving "../other/x.aspx".
        /// </summary>
        private static string PathDifference(string path1, string path2)
        {
            int i;

            int lastCommonSeparatorIndex = -1;

            for (i = 0; i < path1.Length && i < path2.Length; i++)
            {
                if ((path1[i] != path2[i])
                    && (char.ToLower(path1[i], CultureInfo.InvariantCulture) !=
                        char.ToLower(path2[i], CultureInfo.InvariantCulture)))
                {
                    break;
                }

                if (path1[i] == '/')
                {
                    lastCommonSeparatorIndex = i;
                }
            }

            // Handles a path1 without a trailing slash. "/site/forms" against "/site/forms/a.aspx"
            // stops at index 11, where path2 has "/", so that slash counts as common and the
            // result is "a.aspx".
            if (i == path1.Length && i < path2.Length && path2[i] == '/')
            {
                lastCommonSeparatorIndex = i;
            }

            // When not even the first character matches, path2 is returned unchanged.
            if (i == 0)
            {
                return path2;
            }

            // Equal paths, ignoring case, give an empty string.
            if (i == path1.Length && i == path2.Length)
            {
                return string.Empty;
            }

            StringBuilder relativePath = new StringBuilder();

            // Each slash left in path1 after the common prefix is one folder to climb.
            for (; i < path1.Length; i++)
            {
                if (path1[i] == '/')
                {
                    relativePath.Append("../");
                }
            }

            // The rest of path2 starts right after the last common slash.
            return relativePath.ToString() + path2.Substring(lastCommonSeparatorIndex + 1);
        }

        #endregion
    }
}
