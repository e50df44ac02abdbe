/*
 * Wraps a RadGrid of versions with a title, element labels and a create-package button. Its events
 * forward handlers straight to the grid, so a page subscribes to them here and binds through
 * DataSource and DataBind. CreatePackageUrl and WindowName live in ViewState. PreRender turns them
 * into a client function, CreatePackage, that opens a popup window. GetRestoreVersionClientClick
 * builds the same window script for a given restore URL.
 */
using System;

using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class VersionManagementControl : SequenceUserControl
    {
        /// <summary>
        /// Handlers are attached to rgVersions directly, so they receive the grid as sender and
        /// grid item arguments.
        /// </summary>
        public event GridItemEventHandler ItemDataBound
        {
            add
            {
                this.rgVersions.ItemDataBound += value;
            }
            remove
            {
                this.rgVersions.ItemDataBound -= value;
            }
        }

        public event GridCommandEventHandler ItemCommand
        {
            add
            {
                this.rgVersions.ItemCommand += value;
            }
            remove
            {
                this.rgVersions.ItemCommand -= value;
            }
        }

		/// <summary>
		/// Kept in ViewState so it survives postbacks. It is null until set, and it is read in
		/// PreRender.
		/// </summary>
		public string CreatePackageUrl
		{
			get
			{
				return (string)ViewState["CreatePackageUrl"];
			}
			set
			{
				ViewState["CreatePackageUrl"] = value;
			}
		}

		public string WindowName
		{
			get { return ((string)ViewState["WindowName"]); }
			set { ViewState["WindowName"] = value; }
		}

		public string Title
		{
			get { return lblTitle.Text; }
            // The setters HTML-encode, so the getters return encoded text: setting "A&B" reads
            // back as "A&amp;B".
            set { lblTitle.Text = AntiXss.HtmlEncode(value); }
		}


		public string ElementName
		{
			get { return lblElementName.Text; }
            set
            {
                lblElementName.Text = AntiXss.HtmlEncode(value);
                // The tooltip keeps the raw name, while the label shows the encoded form.
                lblElementName.ToolTip = value;
            }
		}

		public string ElementType
		{
			get { return lblElementType.Text; }
            set { lblElementType.Text = AntiXss.HtmlEncode(value); }
		}

		/// <summary>
		/// The master table's rows, in bound order. The hosting page indexes into them using the
		/// row index carried in a command argument.
		/// </summary>
		public GridDataItemCollection Items
		{
			get { return rgVersions.MasterTableView.Items; }
		}
        public object DataSource
        {
            get { return rgVersions.DataSource; }
            set { rgVersions.DataSource = value; }
        }

        /// <summary>
        /// Binds only the grid and does not call the base DataBind, so other child controls are not
        /// data-bound by this call.
        /// </summary>
        public override void DataBind()
        {
            this.rgVersions.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Opens an 810 by 600 pixel centered, resizable and scrollable window with no toolbar,
            // location, directories or status bar. CancelPostBack is set on the options.
            OpenWindowOptions options = new OpenWindowOptions(this);
            options.Url = CreatePackageUrl;
            options.Width = Unit.Pixel(810);
            options.Height = Unit.Pixel(600);
            options.Center = true;
            options.ShowToolBar = false;
            options.ShowLocation = false;
            options.ShowDirectories = false;
            options.ShowStatusBar = false;
            options.Scrollable = true;
            options.Resizable = true;
            options.CopyHistory = false;
            options.CancelPostBack = true;
            options.Name = WindowName;

            // The function takes (sender, args) and is registered once per control type under the
            // key "CreatePackage". It is hooked to the button through OnClientClicked.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "CreatePackage", 
                "function CreatePackage (sender, args)\n{\n" + ScriptManager.GetCurrent(this.Page).GetOpenWindowReference(options) + "\n}", true);

            lbtnCreatePackage.OnClientClicked = "CreatePackage";
        }

		/// <summary>
		/// Uses the same window options as the create-package button except for the URL. It returns
		/// the script text for the caller to use as a row button's OnClientClick.
		/// </summary>
		public string GetRestoreVersionClientClick(string url)
		{
            OpenWindowOptions options = new OpenWindowOptions(this);
			options.Url = url;
			options.Width = Unit.Pixel(810);
			options.Height = Unit.Pixel(600);
			options.Center = true;
			options.ShowToolBar = false;
			options.ShowLocation = false;
			options.ShowDirectories = false;
			options.ShowStatusBar = false;
			options.Scrollable = true;
			options.Resizable = true;
			options.CopyHistory = false;
			options.CancelPostBack = true;
			options.Name = WindowName;

            return ScriptManager.GetCurrent(this.Page).GetOpenWindowReference(options);
		}

    }
}
