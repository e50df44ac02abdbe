/*
 * Lets a user edit one command of an activity's one-click action extension: its name, alias,
 * description and a list of field assignments. The assignments are held as a two-column DataTable
 * in view state so they survive postbacks. On the first prerender, the command at the query-string
 * index is loaded into the text boxes and the table. Every prerender rebinds the grid, and each
 * bound row gets a field dropdown filled by a reference strategy plus an edit button that opens an
 * expression wizard. Handlers that add, remove or change rows first call SaveGrid to copy posted
 * values back into the table. SaveTo writes everything onto an activity, appending a new command
 * when the index is past the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca
{
    public class OneClickCommandDetails : ActivityDesignerView
    {
        /// <summary>
        /// Name of the table and its two columns: "to" holds the reference expression text chosen
        /// in a row's dropdown, and "value" holds the value expression text.
        /// </summary>
        private const string assigmentTableName = "assigmentCollection";
        private const string toColumnName = "to";
        private const string valueColumnName = "value";

        /// <summary>
        /// A separate flag is needed because the cached strategy can legitimately stay null, so
        /// null cannot mean "not computed yet".
        /// </summary>
        private bool strategyInitialized = false;
        private IReferenceExpressionStrategy strategy;

        protected TextBox NameTextBox;
        protected CustomValidator NameCustomValidator;
        protected TextBox AliasTextBox;
        protected TextBox DescriptionTextBox;
        protected HiddenField AssignmentHiddenField;
        protected GridView AssignmentsGridView;
        protected CustomValidator AssigmentTypeCustomValidator;
        protected CustomValidator UniqueFieldsNameCustomValidator;
        protected Label Label1;
        protected LinkButton AddAssignmentButton;

        #region Properties
        /// <summary>
        /// TryParse leaves the result at 0 when "Index" is missing or not a number, so such a
        /// request targets the first command, or a new one if there are none.
        /// </summary>
        private int Index
        {
            get
            {
                int result;
                int.TryParse(this.Request.QueryString["Index"], out result);
                return result;
            }
        }

        private Activity Activity
        {
            get { return Host.WorkflowElement; }
        }

        /// <summary>
        /// Null until CreateAssigmentTable runs on the first prerender; after that it is restored
        /// from view state on each postback.
        /// </summary>
        protected DataTable AssignmentCollection
        {
            get { return ViewState.Get<DataTable>("AssignmentCollection"); }
            set { ViewState.Set<DataTable>("AssignmentCollection", value); }
        }

        protected bool IsEmptyAssigmentCollection
        {
            get
            {
                return AssignmentCollection == null || AssignmentCollection.Rows.Count == 0;
            }
        }
        #endregion Properties

        #region Page Lifecycle
        /// <summary>
        /// Handlers are attached on every load because subscriptions are not kept between requests,
        /// and they must be in place before postback events are raised.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            this.AssignmentsGridView.RowDataBound += this.OnRowDataBound;
            this.AddAssignmentButton.Click += OnAddAssignmentButton;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            UIExtensions.RegisterControlOnClient(this, NameTextBox);
            UIExtensions.RegisterControlOnClient(this, AliasTextBox);

            // Loading from the activity happens only once, so later postbacks keep the user's
            // edits instead of reloading the stored command.
            if (!this.Initialized)
            {
                // A null result means the index is past the end, so the table starts empty and the
                // text boxes stay blank for a new command.
                OneClickActionCommand command = GetOneClickActionCommand(this.Activity, this.Index);

                CreateAssigmentTable(command);

                if (command != null)
                {
                    this.NameTextBox.Text = command.Name;
                    this.AliasTextBox.Text = command.Alias;
                    this.DescriptionTextBox.Text = command.Description;
                }

                this.Initialized = true;
            }

            // Rebinding on every prerender makes the grid show rows that handlers added or removed
            // earlier in the same request; each bind raises OnRowDataBound once per data row.
            this.AssignmentsGridView.DataSource = this.AssignmentCollection;
            this.AssignmentsGridView.DataBind();

        }
        #endregion Page Lifecylce

        /// <summary>
        /// Chosen once and cached: an entity-bound activity takes precedence over a form activity,
        /// and the result is null when the activity is neither or has no form.
        /// </summary>
        private IReferenceExpressionStrategy Strategy
        {
            get
            {
                if (!strategyInitialized)
                {
                    var ebActivity = Activity as IEntityBoundActivity;
                    if (ebActivity != null)
                    {
                        strategy = new EntityPropertyReferenceExpressionStrategy(ebActivity, Host);
                    }
                    else
                    {
                        var formActivity = Activity as IFormActivity;
                        if (formActivity != null && formActivity.Form != null)
                        {
                            strategy = new FormFieldReferenceExpressionStrategy(formActivity);
                        }
                    }
                    strategyInitialized = true;
                }
                return strategy;
            }
        }

        #region Control Events
        /// <summary>
        /// The grid is saved first so typed values in existing rows are not lost; the new row has
        /// DBNull in both columns and appears when prerender rebinds.
        /// </summary>
        protected void OnAddAssignmentButton(object sender, EventArgs e)
        {
            this.SaveGrid();

            this.AssignmentCollection.Rows.Add(this.AssignmentCollection.NewRow());
        }

        protected void OnRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            // The grid row index is used directly as the table row index, so the grid rows and
            // table rows must stay in the same order.
            DataRow item = this.AssignmentCollection.Rows[e.Row.RowIndex];

            DropDownList fieldReferenceDropDownList = (DropDownList)e.Row.FindControl("FieldsDropDown");
            // DBNull.ToString() gives an empty string, so a freshly added row selects the blank
            // first item.
            GetFieldReferenceDropDownList(item[OneClickCommandDetails.toColumnName].ToString(), fieldReferenceDropDownList);

            TextBox valueTextBox = (TextBox)e.Row.FindControl("ValueTextBox");
            valueTextBox.Text = item[OneClickCommandDetails.valueColumnName].ToString();

            Button editButton = (Button)e.Row.FindControl("EditButton");
            WorkflowExpressionWizardOptions wordflowExpressionWizardOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, this.Activity);
            wordflowExpressionWizardOptions.CancelPostBack = false;
            wordflowExpressionWizardOptions.PageTitle = "One Click Action Activity";
            wordflowExpressionWizardOptions.WizardTitle = "Value Expression";
            wordflowExpressionWizardOptions.ExpressionFormat = SqExpressionFormat.Object;
            wordflowExpressionWizardOptions.ValidateOnClose = true;
            wordflowExpressionWizardOptions.ClientValueControl = valueTextBox.ClientID;
            wordflowExpressionWizardOptions.ExpressionType = TypeCode.Object;
            // When the wizard returns a value, the callback stores it in the hidden field and
            // returns true so the postback proceeds; on cancel, val is undefined and it returns
            // false. OnAssignmentButtonClick reads that hidden field.
            wordflowExpressionWizardOptions.ClientCallback = "function(val) { if (val != undefined) { " + this.AssignmentHiddenField.ClientID + ".value = val; return true; } else { return false; } }";
            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(wordflowExpressionWizardOptions);
            // Without this, the page's validators could block opening the wizard on a row that is
            // still incomplete.
            editButton.CausesValidation = false;
        }

        /// <summary>
        /// Moves the wizard result from the hidden field into the clicked row's text box and table
        /// cell; an empty hidden field changes nothing. The button is assumed to sit two levels
        /// below its GridViewRow.
        /// </summary>
        protected void OnAssignmentButtonClick(object sender, EventArgs e)
        {
            string hiddenFieldValue = this.AssignmentHiddenField.Value;
            if (!string.IsNullOrEmpty(hiddenFieldValue))
            {
                Button button = (Button)sender;

                try
                {
                    GridViewRow row = (GridViewRow)button.Parent.Parent;
                    int rowIndex = row.RowIndex;

                    TextBox valueTextBox = (TextBox)row.FindControl("ValueTextBox");
                    valueTextBox.Text = hiddenFieldValue;

                    this.AssignmentCollection.Rows[rowIndex][valueColumnName] = valueTextBox.Text;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Rejects a reference already used by a row and resets the dropdown to the blank item. The
        /// check runs against the table before SaveGrid, so it compares with the stored values.
        /// Example: rows hold A and B, and row 2 is changed to A; A is found in row 1, so row 2 is
        /// reset and SaveGrid then stores a blank.
        /// </summary>
        protected void OnLinkReferenceSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList fieldReference = (DropDownList)sender;

            // The subscription lives only for this request because the validator is recreated on
            // each postback; it supplies the selected value to the uniqueness check.
            this.UniqueFieldsNameCustomValidator.ServerValidate += (source, args) => OnUniqueFieldNameServerValidate(sender, args, fieldReference.SelectedValue);
            this.UniqueFieldsNameCustomValidator.Validate();
            if (!this.UniqueFieldsNameCustomValidator.IsValid)
            {
                fieldReference.SelectedIndex = 0;
            }

            this.SaveGrid();
        }

        /// <summary>
        /// Unsaved edits are copied into the table before the row is removed, so the surviving rows
        /// keep them; the row is found through the button's naming container.
        /// </summary>
        protected void OnDeleteAssignment(object sender, EventArgs e)
        {
            this.SaveGrid();

            ImageButton button = (ImageButton)sender;
            GridViewRow row = (GridViewRow)button.NamingContainer;

            int rowIndex = row.RowIndex;
            DataRow item = this.AssignmentCollection.Rows[rowIndex];

            this.AssignmentCollection.Rows.Remove(item);
        }

        /// <summary>
        /// Valid when no row's "to" value equals the given value, compared ordinally and ignoring
        /// case; with no table, anything is valid.
        /// </summary>
        protected void OnUniqueFieldNameServerValidate(object source, ServerValidateEventArgs args, string value)
        {
            bool isValid = true;

            if (this.AssignmentCollection != null)
            {
                foreach (DataRow item in this.AssignmentCollection.Rows)
                {
                    if (string.Equals(item.Field<string>(OneClickCommandDetails.toColumnName), value, StringComparison.OrdinalIgnoreCase))
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            args.IsValid = isValid;
        }

        /// <summary>
        /// On an empty table it returns without setting IsValid, which keeps its default. Otherwise
        /// each grid row's value must parse against the workflow, and its type must fit the
        /// selected reference. Messages accumulate; each one after the first is prefixed "- ", and
        /// each ends with a newline. Example: "The value of field X is not valid: msg" NL "- The
        /// value of field Y must be Int32 type." NL.
        /// </summary>
        protected void OnAssigmentTypeServerValidate(object source, ServerValidateEventArgs args)
        {
            this.SaveGrid();

            if (this.IsEmptyAssigmentCollection)
            {
                return;
            }

            // There are not any errors for the moment.
            args.IsValid = true;

            StringBuilder errMess = new StringBuilder();

            foreach (GridViewRow item in this.AssignmentsGridView.Rows)
            {
                bool innerValid = true;

                DropDownList fieldReferenceDropDownList = item.FindControl<DropDownList>("FieldsDropDown");
                TextBox valueTextBox = item.FindControl<TextBox>("ValueTextBox");

                SqExpression valueExpression = SqExpression.Object(valueTextBox.Text);
                try
                {
                    valueExpression.Parse(this.Activity.Workflow);
                }
                catch (Exception ex)
                {
                    innerValid = false;

                    errMess.AppendFormat("{0}The value of field {1} is not valid: {2}",
                        errMess.Length == 0 ? string.Empty : "- ",
                        fieldReferenceDropDownList.SelectedItem.Text,
                        ex.Message);
                    errMess.Append(Environment.NewLine);
                }

                if (innerValid)
                {
                    // The reference is parsed against the activity and the value against the
                    // workflow. Both types have nullable wrappers stripped, so an int value
                    // assigned to an int? reference passes.
                    Type referenceType = TypeUtil.GetNonNullableType(SqExpression.Object(fieldReferenceDropDownList.SelectedValue).Parse(this.Activity).Body.Type);
                    Type valueType = TypeUtil.GetNonNullableType(valueExpression.Parse(this.Activity.Workflow).Body.Type);

                    if (!this.IsTypeConvertibleToOtherType(valueType, referenceType))
                    {
                        innerValid = false;

                        errMess.AppendFormat("{0}The value of field {1} must be {2} type.",
                            errMess.Length == 0 ? string.Empty : "- ",
                            fieldReferenceDropDownList.SelectedItem.Text,
                            referenceType.Name);
                        errMess.Append(Environment.NewLine);
                    }
                }

                if (!innerValid)
                {
                    args.IsValid = false;
                }
            }

            if (!args.IsValid)
            {
                (source as CustomValidator).ErrorMessage = errMess.ToString();
            }

        }

        /// <summary>
        /// When editing an existing command, its own position is skipped, so saving it with its
        /// unchanged name passes. A new command is compared against every name, using the invariant
        /// culture and ignoring case.
        /// </summary>
        protected void OnUniqueCommandNameServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.GetOneClickActionCommand(this.Activity, this.Index) != null)
            {
                // In case of editting one OneClickActionCommand.
                args.IsValid = !this.GetOneClickExtension(this.Activity).OneClickAction.Commands.Select((item, index) => new { item = item, index = index })
                                                                                                 .Any(c =>
                                                                                                      c.index != this.Index &&
                                                                                                      string.Equals(c.item.Name,
                                                                                                                    args.Value,
                                                                                                                    StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                args.IsValid = !this.GetOneClickExtension(this.Activity).OneClickAction.Commands.Any(c => string.Equals(c.Name,
                                                                                                                     args.Value,
                                                                                                                     StringComparison.InvariantCultureIgnoreCase));
            }

        }
        #endregion Control Events

        #region UI Logic
        /// <summary>
        /// The "to" column gets the strategy's reference text, which is the same form as the
        /// dropdown values, so OnRowDataBound can preselect the stored field.
        /// </summary>
        private void CreateAssigmentTable(OneClickActionCommand command)
        {
            DataTable assigmentTable = new DataTable(assigmentTableName);

            assigmentTable.Columns.Add(toColumnName);
            assigmentTable.Columns.Add(valueColumnName);

            if (command != null)
            {
                foreach (var assignItem in command.Assignments)
                {
                    DataRow dataRow = assigmentTable.NewRow();

                    dataRow[toColumnName] = Strategy.GetReferenceValue(assignItem.To);
                    dataRow[valueColumnName] = assignItem.Value.ToString();

                    assigmentTable.Rows.Add(dataRow);
                }
            }

            this.AssignmentCollection = assigmentTable;
        }

        /// <summary>
        /// True when the source type is assignable to the target or its TypeConverter reports it
        /// can convert. Example: Int32 to Object is assignable; Int32 to String passes through the
        /// converter, since TypeConverter supports conversion to string.
        /// </summary>
        private bool IsTypeConvertibleToOtherType(Type fromType, Type toType)
        {
            if (toType.IsAssignableFrom(fromType))
            {
                return true;
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(fromType);
                if (converter != null && converter.CanConvertTo(toType))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// AutoPostBack makes each selection change post back at once. The items show the key and
        /// store the value, and the blank item inserted at position 0 is the one
        /// OnLinkReferenceSelectedIndexChanged resets to.
        /// </summary>
        private void GetFieldReferenceDropDownList(string value, DropDownList fieldsDropDown)
        {
            fieldsDropDown.AutoPostBack = true;

            if (this.Strategy != null)
            {
                fieldsDropDown.DataSource = this.Strategy.GetReferenceExpressions();
                fieldsDropDown.DataValueField = "Value";
                fieldsDropDown.DataTextField = "Key";
                fieldsDropDown.DataBind();
            }

            fieldsDropDown.Items.Insert(0, new ListItem(string.Empty, string.Empty));

            fieldsDropDown.TrySetSelectedValue(value);
        }
        #endregion UI Logic

        #region Support Methods
        private IActivityOneClickActionExtension GetOneClickExtension(Activity act)
        {
            return act.Extensions.Find<IActivityOneClickActionExtension>();
        }

        /// <summary>
        /// Returns null when the index is at or past the command count, which callers treat as
        /// "create a new command".
        /// </summary>
        private OneClickActionCommand GetOneClickActionCommand(Activity act, int index)
        {
            OneClickActionCommandCollection commands = this.GetOneClickExtension(act).OneClickAction.Commands;
            if (index < commands.Count)
            {
                return commands.ElementAt(index);
            }
            return null;
        }

        /// <summary>
        /// Copies each row's posted dropdown value and text back into the table by row index; it
        /// must run before rows are added or removed so the indices still line up.
        /// </summary>
        private void SaveGrid()
        {
            foreach (GridViewRow item in this.AssignmentsGridView.Rows)
            {
                TextBox valueTextBox = (TextBox)item.FindControl("ValueTextBox");
                DropDownList fieldReferenceDropDownList = item.FindControl<DropDownList>("FieldsDropDown");

                this.AssignmentCollection.Rows[item.RowIndex][toColumnName] = fieldReferenceDropDownList.SelectedValue;
                this.AssignmentCollection.Rows[item.RowIndex][valueColumnName] = valueTextBox.Text;
            }
        }
        #endregion

        /// <summary>
        /// An existing command at the index is updated; otherwise a new one is appended. Its
        /// assignments are then replaced completely with the table's rows, in table order.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            this.SaveGrid();

            var command = this.GetOneClickActionCommand(workflowElement, this.Index);

            if (command == null)
            {
                command = new OneClickActionCommand();
                this.GetOneClickExtension(workflowElement).OneClickAction.Commands.Add(command);
            }

            command.Name = this.NameTextBox.Text;
            command.Alias = this.AliasTextBox.Text;
            command.Description = this.DescriptionTextBox.Text;

            command.Assignments.Clear();
            foreach (DataRow item in this.AssignmentCollection.Rows)
            {
                // The "to" text is turned back into a reference expression by the strategy, and
                // the value string becomes an SqExpression through a conversion.
                command.Assignments.Add(new AssignExpression() { To = this.Strategy.CreateExpression(item[toColumnName].ToString()), Value = (SqExpression)item[valueColumnName].ToString() });
            }
        }

        #region Strategy
        /// <summary>
        /// Converts between stored reference expressions and dropdown value text, and lists
        /// (display key, expression value) pairs for the dropdown.
        /// </summary>
        private interface IReferenceExpressionStrategy
        {
            string GetReferenceValue(ReferenceExpression expression);
            IEnumerable<KeyValuePair<string, string>> GetReferenceExpressions();
            ReferenceExpression CreateExpression(string expression);
        }
        #endregion Strategy

        #region Strategy implementation for Form Field
        private class FormFieldReferenceExpressionStrategy : IReferenceExpressionStrategy
        {
            private IFormActivity activity;

            internal FormFieldReferenceExpressionStrategy(IFormActivity activity)
            {
                this.activity = activity;
            }

            public string GetReferenceValue(ReferenceExpression expression)
            {
                return ((FormFieldReferenceExpression)expression).Expression.ToString();
            }

            public IEnumerable<KeyValuePair<string, string>> GetReferenceExpressions()
            {
                // Each input field produces "Name" mapped to act.Field("Name"). List and file
                // upload fields also produce "Name.value" mapped to act.Field("Name.value"). Union
                // drops duplicate pairs, and the result is sorted by display key.
                return this.activity.Form.Fields.OfType<InputField>().Select(f => new KeyValuePair<string, string>(f.DbFieldName, string.Format("act.Field(\"{0}\")", f.DbFieldName)))
                    .Union(this.activity.Form.Fields.OfType<InputField>().Where(f => f is ListField || f is FileUploadField)
                                                         .Select(f => new KeyValuePair<string, string>(f.DbFieldName + ".value", string.Format("act.Field(\"{0}.value\")", f.DbFieldName))))
                .OrderBy(f => f.Key);
            }

            public ReferenceExpression CreateExpression(string expression)
            {
                return new FormFieldReferenceExpression() { Expression = SqExpression.Create(expression, SqExpressionFormat.Object) };
            }
        }
        #endregion Strategy implementation for Form Field

        #region Strategy implementation for Entity
        private class EntityPropertyReferenceExpressionStrategy : IReferenceExpressionStrategy
        {
            private IEntityBoundActivity activity;
            private IServiceProvider serviceProvider;

            internal EntityPropertyReferenceExpressionStrategy(IEntityBoundActivity activity, IServiceProvider serviceProvider)
            {
                this.activity = activity;
                this.serviceProvider = serviceProvider;
            }

            public string GetReferenceValue(ReferenceExpression expression)
            {
                return ((EntityPropertyReferenceExpression)expression).Expression.ToString();
            }

            public IEnumerable<KeyValuePair<string, string>> GetReferenceExpressions()
            {
                // Lists updatable persistent members of upsert queries, first from the model's
                // default container and then from each aliased imported namespace.
                var model = this.activity.DataModel.EntityModelFactory.GetModel((IEntityModelWorkspace)this.serviceProvider.GetService(typeof(IEntityModelWorkspace)));
                var ret = new List<KeyValuePair<string, string>>();

                foreach (var entityQuery in model.DefaultContainer.Queries)
                {
                    if (entityQuery.TypeKind == EntityQueryTypeKind.Upsert)
                    {
                        foreach (var entityProperty in entityQuery.ElementType.PersistentMembers.Where(p => p.IsUpdatable).OrderBy(p => p.Name))
                        {
                            ret.Add(new KeyValuePair<string, string>(GetPropertyText(entityQuery, entityProperty), GetPropertyValue(entityQuery, entityProperty, string.Empty)));
                        }
                    }
                }

                foreach (EntityImportAttribute attribute in model.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true))
                {
                    if (!string.IsNullOrEmpty(attribute.Alias))
                    {
                        // Imported entries get this "ref:" namespace prefixed to both their
                        // display key and their query name, so they stay distinct from the default
                        // container's entries.
                        string ns = "ref:" + attribute.Alias;

                        var container = model.GetContainer((EntityNamespace)ns);
                        if (container != null)
                        {
                            foreach (var entityQuery in container.Queries.Where(q => q.TypeKind == EntityQueryTypeKind.Upsert).OrderBy(q => q.DisplayName))
                            {
                                foreach (var entityProperty in entityQuery.ElementType.PersistentMembers.Where(p => p.IsUpdatable).OrderBy(p => p.Name))
                                {
                                    ret.Add(new KeyValuePair<string, string>(ns + "/" + GetPropertyText(entityQuery, entityProperty), GetPropertyValue(entityQuery, entityProperty, ns)));
                                }
                            }
                        }
                    }
                }

                return ret;
            }

            public ReferenceExpression CreateExpression(string expression)
            {
                return new EntityPropertyReferenceExpression() { Expression = SqExpression.Create(expression, SqExpressionFormat.Object) };
            }

            /// <summary>
            /// Example: query Orders, property Total, empty namespace gives
            /// act.Query("Orders").Total, or act.Query("Orders")["Total"] when the element type is
            /// a data table. Namespace "ref:X" gives act.Query("ref:X/Orders").Total.
            /// </summary>
            private static string GetPropertyValue(EntityQuery query, EntityProperty property, string ns)
            {
                string queryName = string.Format("{0}{1}{2}", ns, string.IsNullOrEmpty(ns) ? string.Empty : "/", query.Name.LocalName);
                string ret = "act.Query(\"" + FixMemberName(queryName) + "\")";
                if (query.ElementType.IsDataTable)
                {
                    ret += "[\"" + FixMemberName(property.Name) + "\"]";
                }
                else
                {
                    ret += "." + FixMemberName(property.Name);
                }

                return ret;
            }

            private static string GetPropertyText(EntityQuery query, EntityProperty property)
            {
                return query.Name.LocalName + "." + property.Name;
            }

            /// <summary>
            /// Doubles each double quote, so a"b becomes a""b before being placed inside the quoted
            /// expression text.
            /// </summary>
            private static string FixMemberName(string memberName)
            {
                return memberName.Replace("\"", "\"\"");
            }
        }
        #endregion Strategy implementation for Entity
    }
}
