/*
 * Maps the columns that a stored procedure returns onto properties of the entity type behind a
 * query. PopulateMembers asks the administration service for the procedure's result schema and
 * lists the visible columns. Each list item's value packs the column name, data type and
 * nullability, joined by '#'. Adding a column defines a property with a unique name, and the grid
 * lets the user rename properties, flag them as keys or delete them; a text box counter tracks the
 * row count. The query and entity builders are looked up lazily by QueryName. The grid and list
 * are rebuilt in OnPreRender, after the event handlers of the request have run.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class StoredProcedureDataSourceEntityEditor : ComponentDesignerView<EntityDataModel>
    {
        private EntityQueryBuilder entityQuery;
        private EntityTypeBuilder entityType;
        /// <summary>
        /// Name of the property whose row gets focus at the next grid bind; the add and delete
        /// handlers set it, and row binding reads it.
        /// </summary>
        private string selectedField;

        protected ListBox ResultMembersListBox;
        protected Button ResultDblButton;
        protected Button AddFieldButton;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView ServiceProjectionGrid;
        protected TextBox GridRowsCountTextBox;
        protected RequiredFieldValidator GridRowsCountRequiredValidator;
        /// <summary>
        /// Setting the name also stores it in session under SelectedQueryName.
        /// </summary>
        public string QueryName
        {
            get
            {
                return ViewState.Get<string>("QueryName");
            }
            set
            {
                Session["SelectedQueryName"] = value;
                ViewState.Set("QueryName", value);
            }
        }

        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }

        public EntityDataModel DataModel
        {
            get { return ((IDataModel)Page).DataModel; }
        }

        private EntityModelBuilder EntityModel
        {
            get { return EntityModelFactory.Builder; }
        }

        /// <summary>
        /// Cached in a field for the rest of the request; the field stays null if the container has
        /// no query with this name.
        /// </summary>
        private EntityQueryBuilder EntityQuery
        {
            get
            {
                if ((entityQuery == null))
                {
                    entityQuery = EntityModel.Container.GetQuery(QueryName);
                }
                return entityQuery;
            }
        }

        /// <summary>
        /// Resolved through the query's ElementType; this stays null while EntityQuery is null, so
        /// callers that use its members then throw.
        /// </summary>
        private EntityTypeBuilder EntityType
        {
            get
            {
                if ((entityType == null) && (EntityQuery != null))
                {
                    entityType = EntityModel.Container.GetEntity(EntityQuery.ElementType);
                }
                return entityType;
            }
        }
        protected DesigntimeEntityModelFactory EntityModelFactory
        {
            get { return ((IDataModel)Page).EntityModelFactory; }
        }
        protected virtual string EntityModelClientName
        {
            get { return "__EntityModelBuilder"; }
        }

        #region Control Setup

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The double-click button runs the same add logic as AddFieldButton.
            ResultDblButton.Click += OnResultMembersListBoxSelectedIndexChanged;
            AddFieldButton.Click += OnAddFieldButtonClick;
            ServiceProjectionGrid.RowDataBound += new GridViewRowEventHandler(OnServiceProjectionRowDataBound);
            ServiceProjectionGrid.RowDeleting += new GridViewDeleteEventHandler(OnProjectedFieldDeleting);
        }

        private void OnResultMembersListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = ResultMembersListBox.SelectedItem;
            if (selectedItem != null)
            {
                // The counter holds an integer; it is cleared to an empty string when there are
                // no rows, which counts as zero.
                GridRowsCountTextBox.Text = ((string.IsNullOrEmpty(GridRowsCountTextBox.Text) ? 0 : int.Parse(GridRowsCountTextBox.Text)) + 1).ToString();
                // The item value is "name#type#allowNull", e.g. "OrderId#System.Int32#False"
                // splits into three parts, and the third is compared with bool.TrueString
                // ("True").
                var currentValue = selectedItem.Value.Trim().Split("#".ToCharArray());
                // The column name becomes the property name, with a numeric suffix if it is
                // already taken.
                var name = GetValidName(EntityType, currentValue[0]);
                selectedField = name;
                DefineProjectedField(name, currentValue[0], currentValue[1], currentValue[2] == bool.TrueString, true);
            }
        }
        #endregion


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Rebinding here means the grid and list show properties added, renamed or deleted by
            // the handlers earlier in this request.
            PopulateProjectionFields();
            PopulateMembers();
        }

        protected void OnServiceProjectionRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var nameBox = e.Row.FindControl<TextBox>("NameTextBox");
                var fieldBox = e.Row.FindControl<TextBox>("FieldTextBox");
                var isKeyBox = e.Row.FindControl<CheckBox>("IsKeyCheckBox");

                var property = e.Row.DataItem as EntityPropertyBuilder;
                if (property != null)
                {
                    nameBox.Text = property.Name;
                    string name = property.DataSourceExpression;
                    if (String.IsNullOrEmpty(name))
                    {
                        name = property.DataSourceName;
                    }

                    fieldBox.Text = name;
                    fieldBox.ReadOnly = true;
                    isKeyBox.Checked = property.IsPrimaryKey;
                }
                // Focus goes to the row whose name matches the field just added, or to the
                // neighbour chosen on delete.
                if (selectedField == nameBox.Text) ScriptManager.GetCurrent(Page).SetFocus(nameBox.ClientID);

            }
        }

        protected void OnProjectedFieldDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Focus goes to the row above the deleted one, e.g. deleting row 3 selects row 2's
            // key; deleting row 0 clamps to index 0.
            int index = e.RowIndex - 1;
            if (index < 0) index = 0;
            selectedField = (string) ServiceProjectionGrid.DataKeys[index].Value;
            EntityType.RemoveProperty(ServiceProjectionGrid.DataKeys[e.RowIndex].Value.ToString());
            ServiceProjectionGrid.SelectedIndex = -1;
            // The counter drops by one, except that a value of 1 or less becomes an empty string,
            // e.g. "4" becomes "3" and "1" becomes "".
            GridRowsCountTextBox.Text = int.Parse(GridRowsCountTextBox.Text) <= 1 ? "" : (int.Parse(GridRowsCountTextBox.Text) - 1).ToString();
        }

        protected void OnFieldNameChanged(object sender, EventArgs e)
        {
            var nameBox = (TextBox) sender;
            var row = nameBox.NamingContainer as GridViewRow;
            // The row's data key holds the property's current name, which is needed before the
            // text box value replaces it.
            var oldName = ServiceProjectionGrid.DataKeys[row.DataItemIndex].Value.ToString();
            var newName = nameBox.Text;
            if (!string.IsNullOrEmpty(newName))
            {
                // The character class matches word characters, digits and a literal '|'; spaces
                // and other punctuation fail the match.
                var r = new Regex(@"^[\d|\w]+$");
                if(!r.IsMatch(newName))
                {
                    GetService<IUIService>().ShowError("The name must contain alphanumeric characters only, without spaces.");
                    return;
                }
                // This check also rejects a name equal to the old one, because that property still
                // exists.
                if(EntityType.GetProperty(newName) != null)
                {
                    GetService<IUIService>().ShowError("The property with this name already exists");
                    return;
                }
                var existProperty = EntityType.GetProperty(oldName);
                if (existProperty != null)
                {
                    // A rename is a remove followed by a redefine with the same attribute, and the
                    // old position is restored so the grid order stays the same.
                    var position = existProperty.Position;
                    EntityType.RemoveProperty(oldName);
                    var newProperty = EntityType.DefineProperty(newName, existProperty.Attribute);
                    newProperty.Position = position;
                    newProperty.DisplayName = newName;
                }
            }
        }

        protected void OnIsKeyChangedCheckedChanged(object sender, EventArgs e)
        {
            var nameBox = (CheckBox)sender;
            var row = nameBox.NamingContainer as GridViewRow;
            var name = ServiceProjectionGrid.DataKeys[row.DataItemIndex].Value.ToString();
            var property = EntityType.GetProperty(name);
            if (property != null)
            {
                property.IsPrimaryKey = nameBox.Checked;
            }
        }

        protected void OnAddFieldButtonClick(object sender, EventArgs e)
        {
            var selectedItem = ResultMembersListBox.SelectedItem;
            if (selectedItem != null)
            {
                GridRowsCountTextBox.Text = ((string.IsNullOrEmpty(GridRowsCountTextBox.Text) ? 0 : int.Parse(GridRowsCountTextBox.Text)) + 1).ToString();
                var currentValue = selectedItem.Value.Trim().Split("#".ToCharArray());
                var name = GetValidName(EntityType, currentValue[0]);
                selectedField = name;
                DefineProjectedField(name, currentValue[0], currentValue[1], currentValue[2] == bool.TrueString, true);
            }
        }

        private void DefineProjectedField(string name, string value, string valueType, bool isNullable, bool isNew)
        {
            try
            {
                EntityPropertyBuilder entityProperty = null;
                if (isNew)
                {
                    // For a new property, the type kind comes from the CLR type name; if
                    // Type.GetType yields null or the converter throws, the default kind is used.
                    entityProperty = EntityType.DefineProperty(name);
                    entityProperty.Name = name;
                    entityProperty.DisplayName = name;
                    EntityTypeKind typeKind;
                    var type = Type.GetType(valueType);
                    if (this.TryGetTypeKind(type, out typeKind))
                    {
                        entityProperty.TypeKind = typeKind;
                    }
                    else
                    {
                        entityProperty.TypeKind = default(EntityTypeKind);
                    }
                    entityProperty.Nullable = isNullable;
                }
                else
                {
                    entityProperty = EntityType.GetProperty(name);
                }
                if (entityProperty != null)
                {
                    // With the expression cleared, row binding falls back to DataSourceName and
                    // shows the column name as the field.
                    entityProperty.DataSourceExpression = (string) null;
                    entityProperty.DataSourceName = value;
                }
            }
            catch (Exception e)
            {
                // Failures are shown to the user instead of being thrown, so the postback still
                // completes.
                GetService<IUIService>().ShowError(e);
            }
        }

        private bool TryGetTypeKind(Type type, out EntityTypeKind typeKind)
        {
            bool converted = false;
            try
            {
                // Any exception from the converter is treated as "no matching kind" rather than
                // passed on.
                typeKind = EntityTypeKindConverter.GetEntityTypeKind(type);
                converted = true;
            }
            catch
            {
                typeKind = default(EntityTypeKind);
                converted = false;
            }
            return converted;
        }

        private string GetValidName(EntityTypeBuilder entityType, string name)
        {
            // The check covers both property and association names, e.g. "Name" taken gives
            // "Name1", and if that is also taken, "Name2".
            int suffix = 1;
            string baseName = name;
            while ((entityType.GetProperty(name) != null) || (entityType.GetAssociation(name) != null))
            {
                name = baseName + suffix.ToString(CultureInfo.InvariantCulture);
                suffix++;
            }
            return name;
        }

        private void PopulateProjectionFields()
        {
            if (!string.IsNullOrEmpty(QueryName))
            {
                // The counter is empty when there are no properties, otherwise the property count
                // as text.
                GridRowsCountTextBox.Text = EntityType.Properties.Count() == 0 ? "" : (EntityType.Properties.Count().ToString());
                ServiceProjectionGrid.DataSource = EntityType.Properties;
                ServiceProjectionGrid.DataBind();
            }
        }

        internal void PopulateMembers()
        {
            EnsureChildControls();
            ListBox updateList = ResultMembersListBox;
            updateList.Items.Clear();

            try
            {
                var administrationServiceEx = WorkflowRuntime.Engine.GetService<IAdministrationServiceEx>();
                // The definition is looked up once for each value; if it is not a
                // DbDataSourceDefinition, the null result ends in the catch below and is shown as
                // an error.
                string queryText = GetDataSourceDefinition().CommandText;
                string connectionString = GetDataSourceDefinition().ConnectionName;
                var schema = administrationServiceEx.GetQuerySchema(connectionString, queryText, CommandType.StoredProcedure);
                if (schema != null)
                {
                    foreach (DataRow row in schema.Rows)
                    {
                        // A column is listed when IsHidden is DBNull or false.
                        if (DBNull.Value.Equals(row["IsHidden"]) || !(bool)row["IsHidden"])
                        {
                            updateList.Items.Add(new ListItem(row["ColumnName"].ToString(), row["ColumnName"] + "#" + row["DataType"] + "#" + row["AllowDbNull"]));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GetService<IUIService>().ShowError(exc);
            }
        }


        /// <summary>
        /// The wizard calls this on Next, after the editor page's update succeeds, so that later
        /// lazy lookups use this query.
        /// </summary>
        public void SetProperties(string queryName, bool isNew)
        {
            QueryName = queryName;
            IsNew = isNew;
        }

        public override void SaveTo(EntityDataModel component)
        {
            //nothing to do ...
        }

        /// <summary>
        /// Returns null when the data source named by QueryName is not a DbDataSourceDefinition.
        /// </summary>
        private DbDataSourceDefinition GetDataSourceDefinition()
        {
            return DataModel.GetDataSource(QueryName) as DbDataSourceDefinition;
        }


    }
}
