/*
 * Runs a search dialog over SAP definitions: the user picks a definition type, enters a name and
 * chooses a row from a result grid. The dialog options, including an optional fixed type and the
 * connection name, are parsed lazily from this page's own URL query. The selected type decides
 * which of three search panels shows, which search runs on click, and how tall the result area is.
 * The rows and the OK and Cancel buttons are wired to client script and do not post back.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GridView = System.Web.UI.WebControls.GridView;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SAPConnector.Models;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models
{

    public class SearchWizard : SequencePage
    {
        private SearchWizardOptions options;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage SearchPage;

        #region Private Properties

        private WizardTemplatedPage WizardPage
        {
            get
            {
                return (WizardTemplatedPage)this.WizardForm.ActivePage;
            }
        }

        private SearchWizardOptions Options
        {
            get
            {
                // Built once per page instance from this request's URL query, so a type key there
                // fixes the search type and the connection key names the connection that is
                // searched.
                if (options == null)
                {
                    options = new SearchWizardOptions(this, this.Request.Url.Query);
                }

                return options;
            }
        }

        private PlaceHolder SearchTypePlaceHolder
        {
            get
            {
                return this.WizardPage.FindControl<PlaceHolder>("SearchTypePlaceHolder");
            }
        }

        private DropDownList SearchTypeDropDownList
        {
            get
            {
                return this.WizardPage.FindControl<DropDownList>("SearchTypeDropDownList");
            }
        }

        private Button SearchButton
        {
            get
            {
                return this.WizardPage.FindControl<Button>("SearchButton");
            }
        }

        private GridView SearchResultGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("SearchResultGridView");
            }
        }

        /// <summary>
        /// Extra pixels go to the result container when the query fixes the type, because the type
        /// selector placeholder is then hidden. For example, the general search gets 275 + 66 = 341
        /// pixels with a fixed type and 275 pixels without one.
        /// </summary>
        private int SearchTypePlaceHolderHeight
        {
            get
            {
                if (this.Options.Type == null)
                {
                    return 0;
                }

                return 66;
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            DropDownList ddl = this.SearchTypeDropDownList;

            // The drop-down is filled only on the first request; on postbacks the control restores
            // its own items. The change handler is called directly because no SelectedIndexChanged
            // event fires on the first load, and it must still set up the panels for the initial
            // selection.
            if (!this.Page.IsPostBack)
            {
                // The items are the enum's member names, so the string cases "Query" and "BWCube"
                // below match only enum members with exactly those names.
                ddl.DataSource = Enum.GetNames(typeof(DefinitionType));
                ddl.DataBind();

                DefinitionType? type = this.Options.Type;

                if (type != null)
                {
                    // A fixed type is selected and the selector is hidden, so the user cannot
                    // switch types. Options.Type uses Enum.Parse, which throws for a name that is
                    // not in the enum.
                    ddl.SelectedValue = type.Value.ToString();
                    this.SearchTypePlaceHolder.Visible = false;
                }
                else
                {
                    ddl.SelectedIndex = 0;
                }

                this.OnSearchTypeDropDownListSelectedIndexChanged(ddl, EventArgs.Empty);
            }

            // Handlers are attached on every request, after the first-load setup, so that
            // postbacks raise them.
            ddl.SelectedIndexChanged += new EventHandler(OnSearchTypeDropDownListSelectedIndexChanged);

            SearchButton.Click += new EventHandler(OnSearchButtonClick);

            this.SearchResultGridView.RowDataBound += new GridViewRowEventHandler(OnSearchResultGridViewRowDataBound);
        }

        #region Event handlers

        private void OnSearchResultGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only data rows get the selectRow and selectRowAndClose script calls; header and
                // footer rows get none.
                e.Row.Attributes.Add("onclick", "selectRow(this)");
                e.Row.Attributes.Add("ondblclick", "selectRowAndClose(this)");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The grid is rebound on each request before rendering, then the container and buttons
            // are registered on the client.
            this.SearchResultGridView.DataBind();

            this.RegisterControlOnClient(this.WizardPage.FindControl<Panel>("SearchResultContainer"));
            this.RegisterControlOnClient(this.WizardPage.FindControl<Button>("Ok"));
            this.RegisterControlOnClient(this.SearchButton);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The search button renders disabled unless the name box holds at least two
            // characters, and Query and BWCube searches skip this check. For example, "A" disables
            // the button and "AB" enables it.
            bool searchTextBoxFilled = true;
            string selectedSearchType = this.SearchTypeDropDownList.SelectedValue;

            if (selectedSearchType != "Query" && selectedSearchType != "BWCube")
            {
                searchTextBoxFilled = this.WizardPage.FindControl<TextBox>("SearchTextBox").Text.Length > 1;
            }

            if (!searchTextBoxFilled)
            {
                SearchButton.Attributes.Add("disabled", "disabled");
            }

            // OK always renders disabled and its click runs onOkClick and returns false. Cancel
            // closes the window. Neither button posts back.
            this.WizardPage.FindControl<Button>("Ok").Attributes.Add("disabled", "disabled");
            this.WizardPage.FindControl<Button>("Ok").OnClientClick = "onOkClick(); return false;";
            this.WizardPage.FindControl<Button>("Cancel").OnClientClick = "window.close(); return false;";

            base.Render(writer);
        }

        private void OnSearchTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)sender;

            Panel searchPanel = this.WizardPage.FindControl<Panel>("SearchPanel");
            Panel querySearchPanel = this.WizardPage.FindControl<Panel>("QuerySearchPanel");
            Panel cubeSearchPanel = this.WizardPage.FindControl<Panel>("CubeSearchPanel");

            // Exactly one of the three panels is shown. Any type other than Query or BWCube falls
            // to the general name search panel.
            switch (ddl.SelectedValue)
            {
                case "Query":
                    searchPanel.Visible = false;
                    querySearchPanel.Visible = true;
                    cubeSearchPanel.Visible = false;
                    this.InitQuerySearchControls();
                    break;

                case "BWCube":
                    searchPanel.Visible = false;
                    querySearchPanel.Visible = false;
                    cubeSearchPanel.Visible = true;
                    this.InitCubeSearchControls();
                    break;

                default:
                    searchPanel.Visible = true;
                    querySearchPanel.Visible = false;
                    cubeSearchPanel.Visible = false;
                    this.InitSearchControls();
                    break;
            }
        }

        private void OnSearchButtonClick(object sender, EventArgs e)
        {
            // The same three-way split as the panel switch, so the search that runs matches the
            // visible panel.
            switch (this.SearchTypeDropDownList.SelectedValue)
            {
                case "Query":
                    this.PerformQuerySearch();
                    break;

                case "BWCube":
                    this.PerformCubeSearch();
                    break;

                default:
                    this.PerformSearch();
                    break;
            }
        }

        #endregion

        #region Private Methods

        private void PerformSearch()
        {
            try
            {
                // A null or empty table shows a message and leaves the grid as it was. Any
                // exception is shown as an error instead of being thrown.
                DataTable data = new DefinitionSearcher(this, this.Options.ConnectionName).SearchFunction(this.WizardPage.FindControl<TextBox>("SearchTextBox").Text);

                if ((data == null) || (data.Rows.Count == 0))
                {
                    this.GetService<IUIService>().ShowMessage("No objects found. Please refine your search or may apply a pattern match search unsing the '%' sign.");
                    return;
                }

                this.BindSearchResults(data);
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        private void PerformQuerySearch()
        {
        }

        private void PerformCubeSearch()
        {
        }

        private void BindSearchResults(DataTable result)
        {
            this.SearchResultGridView.DataSource = result;
            this.SearchResultGridView.DataBind();
        }

        #endregion

        #region Private Methods - Controls Initialization

        private void InitSearchControls()
        {
            // The label reads the selected value followed by " Name". The box is cleared, and the
            // result area gets 275 pixels plus the placeholder height.
            this.WizardPage.FindControl<Label>("SearchLabel").Text = SearchTypeDropDownList.SelectedValue + " Name";
            this.WizardPage.FindControl<TextBox>("SearchTextBox").Text = "";
            this.WizardPage.FindControl<Panel>("SearchResultContainer").Height = Unit.Pixel(275 + SearchTypePlaceHolderHeight);
        }

        private void InitQuerySearchControls()
        {
            // Query search starts with the first workspace option and "*" in both text boxes. Its
            // result area is 178 pixels plus the placeholder height, for example 244 when the type
            // is fixed.
            this.WizardPage.FindControl<RadioButtonList>("WorkSpaceRadioButtonList").SelectedIndex = 0;
            this.WizardPage.FindControl<TextBox>("QuerySearchTextBox").Text = "*";
            this.WizardPage.FindControl<TextBox>("QueryUserGroupSearchTextBox").Text = "*";
            this.WizardPage.FindControl<Panel>("SearchResultContainer").Height = Unit.Pixel(178 + SearchTypePlaceHolderHeight);
        }

        private void InitCubeSearchControls()
        {
            // Cube search also starts at the first option with "*", and its result area is 225
            // pixels plus the placeholder height.
            this.WizardPage.FindControl<RadioButtonList>("CubeOptionRadioButtonList").SelectedIndex = 0;
            this.WizardPage.FindControl<TextBox>("CubeSearchTextBox").Text = "*";
            this.WizardPage.FindControl<Panel>("SearchResultContainer").Height = Unit.Pixel(225 + SearchTypePlaceHolderHeight);
        }

        #endregion

    }

    /// <summary>
    /// Modal dialog options for the search page. Type and ConnectionName are kept in the options'
    /// query string under the keys type and connection, which SearchWizard later reads from its own
    /// URL query.
    /// </summary>
    internal sealed class SearchWizardOptions : ShowModalDialogOptions
    {
        internal const string TypeKey = "type";
        internal const string ConnectionNameKey = "connection";

        internal SearchWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal SearchWizardOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/SAP/Models/SearchWizard.aspx";
            this.Width = Unit.Pixel(680);
            this.Height = Unit.Pixel(595);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }

        internal DefinitionType? Type
        {
            get
            {
                // A missing or empty value yields null. Otherwise the name is parsed
                // case-sensitively, and an unknown name throws ArgumentException.
                string value = this.QueryString[TypeKey];

                if (!String.IsNullOrEmpty(value))
                {
                    return (DefinitionType)Enum.Parse(typeof(DefinitionType), value);
                }

                return null;
            }
            set
            {
                // Setting null removes the key instead of storing an empty value.
                if (value == null)
                {
                    this.QueryString.Remove(TypeKey);
                    return;
                }

                this.QueryString[TypeKey] = value.ToString();
            }
        }

        internal String ConnectionName
        {
            get { return this.QueryString[ConnectionNameKey]; }
            set { this.QueryString[ConnectionNameKey] = value; }
        }
    }

}
