/*
 * Base editor for grid web parts. Text boxes and check boxes edit paging, config name, menu and
 * toolbar ids, date-time format, export and, where supported, variable display. The column list is
 * edited in a table built by browser script. SyncChanges serializes the web part's columns to JSON
 * in view state. OnPreRender writes that JSON into a hidden field and calls BuildColumnTable from
 * the embedded Editor.js, passing the service named by Service. ApplyChanges reads the posted
 * hidden field back into the web part's Columns.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Globalization;
using System.Web.Script.Serialization;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public abstract class GridEditor<T> : Editor where T : GridControl
    {
        private TextBox rowPerPageTextBox;
        private TextBox configNameTextBox;
        private TextBox contextMenuTextBox;
        private TextBox toolBarTextBox;
        private TextBox dateTimeFormatTextBox;
        private CheckBox displayVariablesChk;
        private CheckBox exportableChk;
        private Panel container;
        private HiddenField columnsHidden;

        /// <summary>
        /// This is the endpoint passed to BuildColumnTable. GroupMessagesEditor, for example,
        /// returns ServicePath plus "GroupMessagesService.svc/GetColumns".
        /// </summary>
        protected abstract string Service { get; }

        protected virtual string ServicePath 
        { 
            get { return "/_vti_bin/flowtime/"; } 
        }

        protected virtual string ServiceType
        {
            get { return "GET"; }
        }

        protected virtual string ServiceData
        {
            // The value is placed into the script without quotes, so it must be a JavaScript
            // object literal such as the default {}.
            get { return "{}"; }
        }

        protected virtual bool MultiSorting
        {
            get { return false; }
        }

        /// <summary>
        /// Text that cannot be parsed reads back as 0.
        /// </summary>
        protected int RowsPerPage
        {
            get
            {
                EnsureChildControls();
                int rowsPerPage;
                int.TryParse(rowPerPageTextBox.Text, out rowsPerPage);
                return rowsPerPage;
            }
            set
            {
                EnsureChildControls();
                rowPerPageTextBox.Text = value.ToString();
            }
        }

        protected string ConfigName
        {
            get
            {
                EnsureChildControls();
                return configNameTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                configNameTextBox.Text = value;
            }
        }

        protected string ContextMenu
        {
            get
            {
                EnsureChildControls();
                return contextMenuTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                contextMenuTextBox.Text = value;
            }
        }

        protected string ToolBar
        {
            get
            {
                EnsureChildControls();
                return toolBarTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                toolBarTextBox.Text = value;
            }
        }

        protected string DateTimeFormat
        {
            get
            {
                EnsureChildControls();
                return dateTimeFormatTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                dateTimeFormatTextBox.Text = value;
            }
        }

        /// <summary>
        /// The check box exists only when the edited web part implements IVariablesSupportedGrid.
        /// Without it, the getter returns false and the setter does nothing.
        /// </summary>
        protected bool DisplayVariables
        {
            get
            {
                EnsureChildControls();
                if (displayVariablesChk == null)
                {
                    return false;
                }
                else
                {
                    return displayVariablesChk.Checked;
                }
            }
            set
            {
                EnsureChildControls();
                if (displayVariablesChk != null)
                {
                    displayVariablesChk.Checked = value;
                }
            }
        }

        protected bool Exportable
        {
            get
            {
                EnsureChildControls();
                return exportableChk.Checked;
            }
            set
            {
                EnsureChildControls();
                exportableChk.Checked = value;
            }
        }

        /// <summary>
        /// Holds the web part's columns as JSON across postbacks. SyncChanges sets it, and
        /// OnPreRender and BuildColumnTableJS write it directly into scripts as a literal.
        /// </summary>
        protected string Columns
        {
            get
            {
                return ViewState.Get<string>("columnsList");
            }
            set
            {
                ViewState.Set<string>("columnsList", value);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            //
            // Config Name
            //
            var panel = new Panel();

            configNameTextBox = new TextBox();
            configNameTextBox.CssClass = "UserInput";
            panel.Controls.Add(configNameTextBox);

            var refreshButton = new Button();
            refreshButton.CssClass = "UserInput";
            refreshButton.Text =  @RsManager.GetString("refresh");
            // Clicking refresh posts back inside the update panel and runs BuildColumnTable again
            // with the config name as currently typed.
            refreshButton.Click += OnRefreshButtonClick;
            panel.Controls.Add(refreshButton);

            CreateControlEditorPart(panel, @RsManager.GetString("ConfigName"), null, true);

            //
            // Columns
            //
            CreateSectionHeadEditorPart(@RsManager.GetString("CustomizeView"));

            // The browser script builds the column table inside this panel and finds it by its
            // ClientID.
            container = new Panel();
            container.ID = "container";
            UpdatePanel.ContentTemplateContainer.Controls.Add(container);

            CreateDottedLineEditorPart();

            // Carries the column list as JSON between the browser script and ApplyChanges.
            columnsHidden = new HiddenField();
            columnsHidden.ID = "columnsHidden";
            UpdatePanel.ContentTemplateContainer.Controls.Add(columnsHidden);

            //
            // RowsPerPage
            //
            CreateTextEditorPart("RowsPerPage", RsManager.GetString("RowsPerPage"), out rowPerPageTextBox);

            //
            // ContextMenu
            //
            CreateTextEditorPart("ContextMenu", @RsManager.GetString("MenuId"), out contextMenuTextBox);

            //
            // ToolBar
            //
            CreateTextEditorPart("ToolBar", @RsManager.GetString("ToolBarId"), out toolBarTextBox);

            //
            // DateTimeFormat
            //
            CreateTextEditorPart("DateTimeFormat", @RsManager.GetString("DefaultDateTimeFormat"), out dateTimeFormatTextBox);

            // This check runs when the controls are built, so the check box exists only for web
            // parts that implement IVariablesSupportedGrid.
            if (this.WebPartToEdit is IVariablesSupportedGrid)
            {
                CreateBooleanEditorPart("displayVariables", @RsManager.GetString("DisplayVariables"), out displayVariablesChk);
            }

            CreateBooleanEditorPart("exportable", @RsManager.GetString("Exportable"), out exportableChk);
        }

        protected void OnRefreshButtonClick(object sender, System.EventArgs e)
        {
            // Registering the block on the UpdatePanel rather than on the page makes the script
            // run after the asynchronous postback that the button starts.
            ScriptManager.RegisterClientScriptBlock(UpdatePanel, typeof(Control), "refreshcolumnsbyButton", BuildColumnTableJS(), true);
        }

        public override bool ApplyChanges()
        {
            var webPartEditor = this.WebPartToEdit as GridWebPart<T>;
            if (webPartEditor != null)
            {
                webPartEditor.RowsPerPage = RowsPerPage;
                webPartEditor.ConfigName = ConfigName;
                webPartEditor.ContextMenu = ContextMenu;
                webPartEditor.ToolBar = ToolBar;
                webPartEditor.DateTimeFormat = DateTimeFormat;
                webPartEditor.Exportable = Exportable;

                // An empty hidden field leaves the web part's columns untouched. A non-empty one
                // replaces every column, in the order given.
                if (!string.IsNullOrEmpty(columnsHidden.Value))
                {
                    var serializer = new JavaScriptSerializer();
                    var columns = serializer.Deserialize<List<Column>>(columnsHidden.Value);

                    if (columns != null)
                    {
                        webPartEditor.Columns.Clear();
                        webPartEditor.Columns.AddRange(columns);
                    }
                }

                if (webPartEditor is IVariablesSupportedGrid)
                {
                    ((IVariablesSupportedGrid)webPartEditor).DisplayVariables = DisplayVariables;
                }

                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            var webPartEditor = this.WebPartToEdit as GridWebPart<T>;
            if (webPartEditor != null)
            {
                RowsPerPage = webPartEditor.RowsPerPage;
                ConfigName = webPartEditor.ConfigName;
                ContextMenu = webPartEditor.ContextMenu;
                ToolBar = webPartEditor.ToolBar;
                DateTimeFormat = webPartEditor.DateTimeFormat;
                Exportable = webPartEditor.Exportable;

                // JavaScriptSerializer produces the JSON array that the script shows and that
                // ApplyChanges later reads back as List<Column>.
                var serializer = new JavaScriptSerializer();
                Columns = serializer.Serialize(webPartEditor.Columns);

                if (webPartEditor is IVariablesSupportedGrid)
                {
                    DisplayVariables = ((IVariablesSupportedGrid)webPartEditor).DisplayVariables;
                }
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // The include uses the key "editorJS" with type Page, so it is emitted once per page
            // however many grid editors the page holds.
            Page.ClientScript.RegisterClientScriptInclude(typeof(Page), "editorJS", GetWebResourceUrl("Editors.Resources.js.Editor.js"));
            
            if (this.WebPartToEdit is GridWebPart<T>)
            {
                // The texts object supplies localized labels for the column table. On document
                // ready, the script first stores the columns JSON in the hidden field and then
                // builds the table.
                string scriptText = @" 
                var columnsHidden;
                var texts = 
                {
                    Name: """ + @RsManager.GetString("ColumnName") + @""",
                    Visible:""" + @RsManager.GetString("Visible") + @""",
                    Order: """ + @RsManager.GetString("ColumnOrder") + @""",
                    Sort: """ + @RsManager.GetString("DefaultSort") + @""",
                    SortOrder: """ + @RsManager.GetString("SortOrder") + @""",
                    Ascending: """ + @RsManager.GetString("Ascending") + @""",
                    Descending: """ + @RsManager.GetString("Descending") + @"""
                };

                $(document).ready(function(){
                    columnsHidden = $(""#" + columnsHidden.ClientID + @""");
                    columnsHidden.val(JSON.stringify(" + Columns + @"));
                    " + BuildColumnTableJS() + @"
                });

";
                // The key includes ClientID, so each editor instance registers its own block.
                ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Control), ("SetJavaScript" + this.ClientID), scriptText, true);
            }
        }

        protected string BuildColumnTableJS()
        {
            var serializer = new JavaScriptSerializer();
            
            if (this.WebPartToEdit is GridWebPart<T>)
            {
                // With GroupMessagesEditor this produces
                // BuildColumnTable("/_vti_bin/flowtime/GroupMessagesService.svc/GetColumns",[columns],"<container
                // id>", "GET", {}, {"config":...,"culture":...,"uiculture":...},false);
                return "BuildColumnTable(\"" + Service + "\"," + Columns + ",\"" + container.ClientID + "\", \"" + ServiceType + "\", " + ServiceData + ", " + serializer.Serialize(GetColumnsHeaders()) + "," + (MultiSorting ? "true" : "false") + ");";
            }

            // When the web part is not a GridWebPart<T>, this returns an empty script, and a
            // refresh then runs nothing.
            return string.Empty;
        }

        /// <summary>
        /// These headers go with the column request. The config name is read from the text box at
        /// call time, so a refresh uses the value currently typed.
        /// </summary>
        protected virtual IDictionary<string, string> GetColumnsHeaders()
        {
            return new Dictionary<string, string>
                   {
                       { "config", ConfigName },
                       { "culture", GlobalizationInfo.Current.Culture.Name },
                       { "uiculture", GlobalizationInfo.Current.UICulture.Name },
                   };
        }

        private string GetWebResourceUrl(string resourceName)
        {
            // The name is prefixed with the root namespace, so "Editors.Resources.js.Editor.js"
            // becomes "SelleZo.Sequence.Flowtime.SharePoint.Editors.Resources.js.Editor.js" in
            // Editor's assembly.
            return Page.ClientScript.GetWebResourceUrl(typeof(Editor), "SelleZo.Sequence.Flowtime.SharePoint." + resourceName);
        }
    }
}
