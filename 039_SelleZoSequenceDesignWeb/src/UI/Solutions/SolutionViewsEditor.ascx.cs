/*
 * Edits a solution's URL views in a grid. A working list is kept in view state and filled from the
 * solution on the first render. Users can add, rename, repoint and delete rows. Text-change
 * handlers update the list entry at the row's index and set a dirty flag, which makes the grid
 * rebind before rendering. The grid always binds to the list through NeedDataSource. Each row's
 * picker button opens a modal path dialog rooted at the forms runtime root path. The dialog writes
 * into a hidden field that is turned back into an app-relative path. SaveTo replaces the
 * solution's URL views with the list and keeps views of other types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.ShowDialogs;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class SolutionViewsEditor: SolutionDesignerViewBase<Solution>, IComponentDesignerView
	{
        #region Fields

        /// <summary>
        /// Set by the change handlers during postback events, and read in OnPreRender to rebind the
        /// grid so it shows the edited values.
        /// </summary>
        bool isDirty;
        /// <summary>
        /// Set only when a row is added; the grid's PreRender then focuses the last row's name box.
        /// </summary>
        bool scrollToBottom;

        protected UpdatePanel SolutionViewsUpdatePanel;
        protected RadGrid ViewsGrid;
        protected CustomValidator UniqueViewNameValidator;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        protected LinkButton AddNewViewLinkButton;

        #endregion

        #region Properties

        /// <summary>
        /// Stored in view state under "Views" so edits survive postbacks. Grid rows bind to this
        /// list directly, so a row's ItemIndex is also its index in the list.
        /// </summary>
        List<AspUrlSolutionView> Views
        {
            get { return ViewState.Get<List<AspUrlSolutionView> >("Views"); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the solution's URL views with the working list. Views of other types, which
        /// the editor never loaded, are kept.
        /// </summary>
        public override void SaveTo(Solution component)
        {
            // Non-URL views are collected before clearing. After saving, they come first, followed
            // by the working list in its current order.
            var otherViews = component.Views.OfType<SolutionView>().Where(v => !(v is AspUrlSolutionView)).ToList();
            component.Views.Clear();
            foreach (SolutionView view in otherViews)
                component.Views.Add(view);
            foreach (SolutionView view in Views)
                component.Views.Add(view);
        }

        #endregion

        #region Life Cycle Methods

        protected override void OnLoad(EventArgs e)
        {
            // On the first load an empty list is created; OnPreRender fills it from the solution
            // later in the same request.
            if (!Initialized)
                ViewState.Set<List<AspUrlSolutionView> >("Views", new List<AspUrlSolutionView>());
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Grid and button handlers are attached here so they are in place before postback
            // events are raised.
            ViewsGrid.NeedDataSource += ViewsGridNeedDataSource;
            ViewsGrid.ItemDataBound += ViewsGridItemDataBound;
            ViewsGrid.DeleteCommand += ViewsGridDeleteCommand;
            ViewsGrid.PreRender += ViewsGridPreRender;

            AddNewViewLinkButton.Click += AddNewViewLinkButtonClick;
        }

        void ViewsGridPreRender(object sender, EventArgs e)
        {
            // if I have more than 1 record ...
            // and if scroll to bottom is true ...
            if (ViewsGrid.Items.Count > 0 && scrollToBottom)
            {
                // get a reference to the newly added row and get the record (NameTextBox).
                TextBox nameTextBox = ViewsGrid.Items[ViewsGrid.Items.Count - 1].FindControl<TextBox>("NameTextBox");
                if (nameTextBox != null)
                {
                    // I've found my control. Set the focus on it.
                    nameTextBox.Focus();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                // Only AspUrlSolutionView entries are loaded; other view types never enter the
                // working list.
                foreach (var view in Solution.Views.OfType<AspUrlSolutionView>())
                {
                    Views.Add(view);
                }

                ViewsGrid.Rebind();

                Initialized = true;
            }

            // The dirty flag is set by change handlers that run before PreRender, so the grid is
            // rebound with the updated list.
            if (isDirty)
                ViewsGrid.Rebind();
        }

        #endregion

        #region Event Handlers

        protected void NameTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender; var item = textBox.NamingContainer as GridDataItem;
            if (item != null)
            {
                // The row index selects the list entry, and the name is stored trimmed.
                Views[item.ItemIndex].Name = textBox.Text.Trim();
                isDirty = true;
            }
        }

        protected void VirtualPathTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender; var item = ((Control)sender).NamingContainer as GridDataItem;
            if (item != null)
            {
                UpdateViewVirtualPath(item.ItemIndex, textBox.Text.Trim());
            }
        }

        protected void VirtualPathHiddenValueChanged(object sender, EventArgs e)
        {
			var hiddenField = (HiddenField)sender; var item = hiddenField.NamingContainer as GridDataItem;
			if (item != null)
			{
                var virtualPathTextBox = hiddenField.NamingContainer.FindControl<TextBox>("VirtualPathTextBox");
                                
                // The hidden value is appended to "~" plus RootPath with no separator added. For
                // example, RootPath "/Forms" and value "/x.ascx" give "~/Forms/x.ascx".
                UpdateViewVirtualPath(item.ItemIndex, "~" + AspFormsRuntime.RootPath + hiddenField.Value);
			}
        }

		protected void UniqueViewNameValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			args.IsValid = true;

			// Names are grouped in lower case, so "Main" and "main" conflict, and so do two
			// freshly added rows that both have empty names.
			if (Views.GroupBy(_ => _.Name.ToLower()).Any(v => v.Count() > 1))
				args.IsValid = false;
		}

		protected void UrlIsRelativePathValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// VirtualPathUtility.IsAppRelative accepts paths that start with "~", such as
			// "~/path/file.ascx".
			args.IsValid = System.Web.VirtualPathUtility.IsAppRelative(args.Value);
		}

		protected void UrlIsOfUserControlValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
            // Only the file extension is checked, ignoring case.
            args.IsValid = args.Value.EndsWith(".ascx", StringComparison.InvariantCultureIgnoreCase);
		}

		#endregion

		#region Action Handlers
		
		void AddNewViewLinkButtonClick(object sender, EventArgs e)
		{
			// A new row is added only when the page is valid, so an invalid existing row blocks
			// adding another.
			if (!Page.IsValid)
				return;

			// The blank entry is rebound as the last grid row, and scrollToBottom makes PreRender
			// focus its name box.
			Views.Add(new AspUrlSolutionView { Name = string.Empty, VirtualPath = string.Empty });
			scrollToBottom = true; ViewsGrid.Rebind();
		}

		void ViewsGridDeleteCommand(object sender, GridCommandEventArgs e)
		{
			var item = e.Item;
			// The row index maps straight to the list index, because the grid binds the list in
			// order.
			var view = Views[item.ItemIndex];
			Views.Remove(view);
			ViewsGrid.Rebind();
		}

        void ViewsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			ViewsGrid.DataSource = Views;
		}

		#endregion

		#region Private Methods

		void UpdateViewVirtualPath(int viewIndex, string virtualPath)
		{            
			Views[viewIndex].VirtualPath = virtualPath;
            isDirty = true;
		}

        /// <summary>
        /// For each data row, this fills the name and path boxes, builds validator messages that
        /// quote the current path, and configures the path picker button.
        /// </summary>
        void ViewsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                if (item != null)
                {
                    var view = item.DataItem as AspUrlSolutionView;
                    if (view != null)
                    {
                        string rootPath = AspFormsRuntime.RootPath;

                        TextBox nameTextBox = item.FindControl<TextBox>("NameTextBox");
                        TextBox virtualPath = item.FindControl<TextBox>("VirtualPathTextBox");
                        CustomValidator urlIsRelativePathValidator = item.FindControl<CustomValidator>("UrlIsRelativePathValidator");
                        CustomValidator urlIsOfUserControlValidator = item.FindControl<CustomValidator>("UrlIsOfUserControlValidator");

                        nameTextBox.Text = view.Name;

                        virtualPath.Text = view.VirtualPath;
                        virtualPath.ToolTip = view.VirtualPath;
                        urlIsRelativePathValidator.ErrorMessage = String.Format("The virtual path '{0}' must be a relative path (e.g. ~/path/file.ascx).", view.VirtualPath);
                        urlIsOfUserControlValidator.ErrorMessage = String.Format("The virtual path '{0}' must point to a file of type *.ascx (e.g. ~/path/file.ascx).", view.VirtualPath);
                                                                        
                        #region VirtualPathOpenSelectorButton handling.

                        var virtualPathOpenSelectorButton = item.FindControl<Button>("VirtualPathOpenSelectorButton");

                        bool viewExists = false;
                        string defaultUrl;

                        // A path under "~" plus the root path, matched without regard to case, is
                        // checked for existence with every "~" removed, and the dialog opens at
                        // its location relative to the root. An empty path opens at rootPath +
                        // "/wf". Any other path is passed through unchanged.
                        if (view.VirtualPath.IndexOf("~" + rootPath, 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            viewExists = AspFormsRuntime.VirtualPathProvider.FileExists(view.VirtualPath.Replace("~", string.Empty));
                            defaultUrl = PathDifference(rootPath, view.VirtualPath.Replace("~", string.Empty));
                        }
                        else if (string.IsNullOrEmpty(view.VirtualPath))
                        {
                            defaultUrl = rootPath + "/wf";
                        }
                        else
                        {
                            defaultUrl = view.VirtualPath;
                        }

                        // The picker is enabled only for an empty path or an existing file under
                        // the root; any other path disables it.
                        if (string.IsNullOrEmpty(view.VirtualPath) || viewExists)
                        {
                            var hiddenField = item.FindControl<HiddenField>("VirtualPathHidden");

                            var options = new VirtualPathWizardShowModalDialogOptions(virtualPathOpenSelectorButton) {
                                DefaultUrl = defaultUrl,
                                BaseUrl = rootPath,
                                CancelPostBack = false,
                                ClientValueControl = hiddenField.ClientID
                            };

                            // The button's client click opens the modal dialog, which puts its
                            // result in the hidden field. CancelPostBack is false.
                            virtualPathOpenSelectorButton.OnClientClick = ScriptManager.GetCurrent(base.Page).GetShowModalDialogReference(options);

                            // Set field value
                            hiddenField.Value = options.DefaultUrl;
                        }
                        else
                        {
                            // Disable the open dialog button //
                            virtualPathOpenSelectorButton.Enabled = false;
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Returns path2 relative to path1, comparing characters without regard to case. For
        /// example, path1 "/Forms" and path2 "/Forms/wf/a.ascx" match for six characters; path2[6]
        /// is '/', so the separator index is 6, and the result is "wf/a.ascx". When nothing
        /// matches, path2 is returned unchanged; equal paths give an empty string. Each '/' left in
        /// path1 after the matched part adds "../".
        /// </summary>
        static string PathDifference(string path1, string path2)
        {
            int min = Math.Min(path1.Length, path2.Length);

            int lastDirectorySeparator = -1;
            int i;
            for (i = 0; i < min; i++)
            {
                if ((path1[i] != path2[i]) && (char.ToLower(path1[i], System.Globalization.CultureInfo.InvariantCulture) != char.ToLower(path2[i], System.Globalization.CultureInfo.InvariantCulture)))
                {
                    break;
                }

                if (path1[i] == '/')
                {
                    lastDirectorySeparator = i;
                }
            }

            if (i == path1.Length && i < path2.Length && path2[i] == '/')
            {
                lastDirectorySeparator = i;
            }

            if (i == 0)
            {
                return path2;
            }

            if ((i == path1.Length) && (i == path2.Length))
            {
                return String.Empty;
            }

            var builder = new StringBuilder();
            for (; i < path1.Length; i++)
            {
                if (path1[i] == '/')
                {
                    builder.Append("../");
                }
            }

            return builder.ToString() + path2.Substring(lastDirectorySeparator + 1);
        }

        #endregion
    }
}
