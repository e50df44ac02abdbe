/*
 * Edits the name, file location and file type of a single file-based query on a data model
 * designer page. Each change is written to two places: the page's EntityDataModel, which holds the
 * FileDataSourceDefinition, and the designer builder container, which holds a data source, entity
 * and query of the same name. OnLoad fills the fields on the first request when editing an
 * existing query. The page then calls DoUpdate, which either creates all of these or renames them.
 * The connection name is kept in ViewState so it survives postbacks, and it is only ever displayed
 * in HTML-encoded form.
 */
using System;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI.UI;
using SelleZo.Sequence.Activities.Design.Application.Settings;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.UserControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Files.Design.Application.Settings;
using SelleZo.Sequence.Files.Transfer;
using SelleZo.Sequence.Files.Transfer.Design;
using SelleZo.Sequence.Files.Data.OpenXml;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Web.Extensions;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.Extensions;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class FileDataSourceQueryProperties : ComponentDesignerView<EntityDataModel>
    {
        protected UpdatePanel PropertiesUpdatePanel;
        protected Label QueryNameLabel;
        protected TextBox QueryNameTextBox;
        protected CustomValidator AllowedCharactersValidator;
        protected CustomValidator ExistingQueryNameValidator;
        protected Label FileConnectionNameLabel;
        protected Label FileConnectionNameValueLabel;
        protected Label SourcePathLabel;
        protected TextBox SourcePathTextBox;
        protected Button SourcePathButton;
        protected Label FileNameLabel;
        protected Label FileNameDescriptionLabel;
        protected TextBox FileNameTextBox;
        protected Button FileNameButton;
        protected Label FileTypeLabel;
        protected RadComboBox FileTypeComboBox;
        protected RequiredFieldValidator FileTypeRequiredFieldValidator;
        protected Label FileTypeValueLabel;

        /// <summary>
        /// Null when the hosting page does not implement IFileDataSourceEditor; most members
        /// dereference it without a check.
        /// </summary>
        private IFileDataSourceEditor Editor
        {
            get { return Page as IFileDataSourceEditor; }
        }

        private EntityDataModel DataModel
        {
            get { return (Page as IDataModel)?.DataModel; }
        }

        /// <summary>
        /// Set by the hosting page; used as the ConnectionName of both new and updated data
        /// sources.
        /// </summary>
        internal string FileConnectionName
        {
            get { return ViewState.Get<string>(nameof(FileConnectionName)); }
            set { ViewState.Set<string>(nameof(FileConnectionName), value); }
        }

        /// <summary>
        /// Casts the page directly, so a page that is not an IDataModel throws InvalidCastException
        /// rather than yielding null.
        /// </summary>
        private SelleZo.Sequence.Data.Modeling.Design.DesigntimeEntityModelFactory EntityModelFactory
        {
            get { return ((IDataModel)Page).EntityModelFactory; }
        }

        /// <summary>
        /// Saves the UI values to the specified component instance.
        /// </summary>
        /// <param name="component">The component.</param>
        public override void SaveTo(EntityDataModel component) {}

        /// <summary>
        /// Does nothing when the page has no data model, and always returns true. Editor.QueryName
        /// is assigned only after the update, because the update looks up the existing objects by
        /// the old name. Assigning it first would make the lookups miss when the query is renamed.
        /// </summary>
        internal bool DoUpdate()
        {
            if (DataModel != null)
            {
                if (Editor.IsNew)
                {
                    EnsureDataSource();
                }
                else
                {
                    UpdateDataModel();
                }

                Editor.QueryName = QueryNameTextBox.Text.Trim();
            }

            return true;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Both buttons open the expression wizard as a client-side modal dialog. The callback
            // copies a defined result into the matching text box and returns false, so choosing a
            // value causes no postback.
            var sourcePathOptions = new WorkflowExpressionWizardOptions(this,
                (Workflow)Activity.Parent, Activity)
            {
                CancelPostBack = true, PageTitle = "Edit Source Path",
                ExpressionFormat = SqExpressionFormat.Object,
                ValidateOnClose = true,
                ClientValueControl = SourcePathTextBox.ClientID, ExpressionType = TypeCode.String,
                ValidateEmptyExpression = true, ExpressionClrType = typeof(string).FullName,
                ClientCallback = "function(val) { if (val != undefined) { " + SourcePathTextBox.ClientID +
                                 ".value = val; } return false; }"
            };

            SourcePathButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(sourcePathOptions);

            var fileNameOptions = new WorkflowExpressionWizardOptions(this,
                    (Workflow)Activity.Parent, Activity)
            {
                CancelPostBack = true, PageTitle = "File Name",
                ExpressionFormat = SqExpressionFormat.Object,
                ValidateOnClose = true,
                ClientValueControl = FileNameTextBox.ClientID, ExpressionType = TypeCode.String,
                ValidateEmptyExpression = true, ExpressionClrType = typeof(string).FullName,
                ClientCallback = "function(val) { if (val != undefined) { " + FileNameTextBox.ClientID +
                                 ".value = val; } return false; }"
            };

            FileNameButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(fileNameOptions);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs only on the first request, when editing an existing query that has a name.
            // After that, the text boxes keep what the user typed through postbacks.
            if (!IsPostBack && DataModel != null && !Editor.IsNew && !string.IsNullOrEmpty(Editor.QueryName))
            {
                var builder = EntityModelFactory.Builder;

                var query = builder.Container.GetQuery(Editor.QueryName);

                if (query != null)
                {
                    QueryNameTextBox.Text = query.Name;

                    var dataSource = DataModel.GetDataSource(query.Name);
                    // FileName and RelativePath are expressions, so the text boxes show their
                    // string form rather than an evaluated value.
                    FileNameTextBox.Text = dataSource.FileName.ToString();
                    SourcePathTextBox.Text = dataSource.RelativePath.ToString();
                    // Once a file type is known, the type selector is replaced by a read-only
                    // label.
                    SetDataSourceType(dataSource);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            FileConnectionNameValueLabel.Text = AntiXss.HtmlEncode(FileConnectionName);
        }

        protected void OnAllowedCharactersValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // Rejects names that contain any of these characters: backslash, slash, apostrophe,
            // braces, ampersand, dot, hash, hyphen or parentheses. For example, "Orders.Main"
            // fails on the dot, while "Orders_Main" passes.
            var match = System.Text.RegularExpressions.Regex.Match(args.Value.Trim(), @"[\\\/\'\{\}\&\.\#\-\(\)]",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            args.IsValid = !match.Success;
        }

        protected void OnExistingQueryNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            var queryName = args.Value.Trim();

            // Keeping the name unchanged is always valid; the comparison is an exact,
            // case-sensitive match after trimming. When no editor is present, the existence checks
            // still run.
            if (Editor?.QueryName == queryName)
            {
                return;
            }

            var builder = EntityModelFactory.Builder;

            var query = builder.Container.GetQuery(queryName);

            if (query != null)
            {
                args.IsValid = false;
            }

            // A name also fails if a query reference already uses it, not only an existing query.
            var queryReference = builder.Container.GetQueryReference(queryName);

            if (queryReference != null)
            {
                args.IsValid = false;
            }
        }

        private Activity Activity
        {
            get { return (Activity)Host.RootComponent; }
        }

		private void UpdateDataModel()
		{
			// Looks up the definition by the old name, before any renaming below.
			var dataSource = DataModel.GetDataSource(Editor.QueryName);
			var queryName = QueryNameTextBox.Text.Trim();
			dataSource.Name = queryName;
			dataSource.FileName = SqExpression.String(FileNameTextBox.Text.Trim());
			dataSource.RelativePath = SqExpression.String(SourcePathTextBox.Text.Trim());
			// Takes the connection name from FileConnectionName rather than from the label, which
			// holds the encoded text set in OnPreRender.
			dataSource.ConnectionName = this.FileConnectionName;

			// data model builder
			var container = EntityModelFactory.Builder;

			// Renames the builder's data source, entity and query, and repoints the entity and
			// query at the new name. All of this keeps the four objects sharing one name, which is
			// how they are looked up again.
			var builder = container.Container.GetDataSource(Editor.QueryName);
			builder.Name = queryName;

			var entity = container.Container.GetEntity(Editor.QueryName);
			entity.Name = queryName;
			entity.DataSource = queryName;

			var query = container.Container.GetQuery(Editor.QueryName);
			query.Name = queryName;
			query.DataSource = queryName;
			query.ElementType = queryName;

            // Keeps the session's selected query pointing at the renamed query.
            if (Session["SelectedQueryName"]?.ToString() != queryName)
            {
                Session["SelectedQueryName"] = queryName;
            }
		}

		private void EnsureDataSource()
		{
			// data model builder
			var container = EntityModelFactory.Builder;

			FileDataSourceDefinition dataSource = null;
			EntityTypeBuilder dataSourceEntity = null;

			// An empty query name means nothing has been created yet; otherwise the existing
			// objects are renamed instead.
			if (string.IsNullOrEmpty(Editor.QueryName))
			{
				var newDataSourceName = QueryNameTextBox.Text.Trim();
				dataSource = new FileDataSourceDefinition();

                // The combo value picks the file format case-insensitively. Any value other than
                // "Csv" or "OpenXml" leaves FileDefinition null, and SetDataSourceType then leaves
                // the selector visible.
                if (FileTypeComboBox.SelectedValue.Equals("Csv", StringComparison.OrdinalIgnoreCase))
                {
                    dataSource.FileDefinition = new CsvFileDefinition();
                }
                else if (FileTypeComboBox.SelectedValue.Equals("OpenXml", StringComparison.OrdinalIgnoreCase))
                {
                    dataSource.FileDefinition = new OpenXmlFileDefinition();
                }

			    SetDataSourceType(dataSource);

				dataSource.Name = newDataSourceName;
				dataSource.ConnectionName = this.FileConnectionName;
				dataSource.RelativePath = SqExpression.String(SourcePathTextBox.Text);
				dataSource.FileName = SqExpression.String(FileNameTextBox.Text);

				// The definition is added to the model before the matching builder entries are
				// defined under the same name.
				DataModel.DataSources.Add(dataSource);

				#region data model builder

				var dsBuilder = container.Container.DefineDataSource(newDataSourceName);
				dsBuilder.TypeKind = EntityDataSourceTypeKind.File;

				dataSourceEntity = container.Container.DefineEntity(newDataSourceName);
				dataSourceEntity.DataSource = newDataSourceName;

				var queryBuilder = container.Container.DefineQuery(newDataSourceName);
				queryBuilder.DataSource = newDataSourceName;
				// The query is a SQL query whose element type is the entity defined just above, so
				// rows of the file surface as that entity.
				queryBuilder.TypeKind = EntityQueryTypeKind.SqlQuery;
				queryBuilder.ElementType = newDataSourceName;

				#endregion
			}
			else
			{
				UpdateDataModel();
			}
		}

        private void SetDataSourceType(FileDataSourceDefinition dataSource)
        {
            // Without a file definition, the selector and its required validator stay active.
            if (dataSource != null && dataSource.FileDefinition != null)
            {
                var type = dataSource.FileDefinition?.GetType();

                // Hiding and disabling the required validator stops it from blocking postbacks
                // once the combo is no longer shown.
                FileTypeComboBox.Visible = FileTypeComboBox.Enabled = false;

                FileTypeRequiredFieldValidator.Enabled = FileTypeRequiredFieldValidator.Visible = false;

                FileTypeValueLabel.Visible = true;

                // IsAssignableFrom also matches subclasses. A type that matches neither branch
                // shows the label with its existing text.
                if (typeof(CsvFileDefinition).IsAssignableFrom(type))
                {
                    FileTypeValueLabel.Text = AntiXss.HtmlEncode("CSV");
                }
                else if (typeof(OpenXmlFileDefinition).IsAssignableFrom(type))
                {
                    FileTypeValueLabel.Text = AntiXss.HtmlEncode("Open Xml");
                }
            }
        }
    }
}
