/*
 * Edits a business calendar's list of recurrence (exception) rules in a grid, both inline and
 * through a per-row modal wizard. On the first render the Definition collection is turned into a
 * DataSet held in ViewState, with one row per rule holding its id, name, dates and a Base64
 * BinaryFormatter copy of the whole rule. Typed names and picked dates go back into those rows
 * through SaveCurrentStatus. The wizard's result comes back through the hidden field and is merged
 * into the row with the same id. Save then rebuilds Definition from the stored objects, letting
 * each row's name and dates win. Definition must be set before the first PreRender, and grid row
 * indexes must match table row indexes throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Web.UI;
using System.Web.UI.WebControls;


using PresentationControls = SelleZo.Sequence.Forms.Web.UI.Controls;
using Utils = SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Properties;
using System.Data;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    using Sequence = SelleZo.Sequence.Globalization;
    // Inside the namespace: the core's SelleZo.Sequence.Rs (which the designer sees) would hide the using above.
    using Rs = SelleZo.Sequence.Design.Properties.Rs;

    public class BusinessCalendarRecurrenceRuleList : SequenceUserControl
    {
        /// <summary>
        /// Also the ViewState key of the DataSet and the name of its only table.
        /// </summary>
        private const string tableName = "RecurrenceRules";
        private const string idColumnName = "id";
        private const string nameColumnName = "name";
        private const string startDateColumnName = "startDate";
        private const string endDateColumnName = "endDate";
        private const string objectColumnName = "object";
        protected HiddenField RecurrenceRuleHiddenField;
        protected Label RecurrenceRulesLabel;
        protected Panel GridViewPanel;
        protected WebControls.GridView RecurrenceRuleGridView;
        protected PresentationControls.Button AddRecurrenceRuleButton;

        /// <summary>
        /// The collection the grid is built from on first render and that Save clears and refills
        /// in place rather than replacing.
        /// </summary>
        public Sequence.RecurrenceRuleCollection Definition
        {
            get { return ViewState.Get<Sequence.RecurrenceRuleCollection>("Definition"); }
            set { ViewState.Set<Sequence.RecurrenceRuleCollection>("Definition", value); }
        }

        /// <summary>
        /// Defaults to 150 pixels; OnPreRender applies it only when its value is above zero, so a
        /// zero height leaves the panel height unset.
        /// </summary>
        public Unit Height
        {
            get { return ViewState.Get<Unit>("Height", Unit.Pixel(150)); }
            set { ViewState.Set<Unit>("Height", value); }
        }

        public Unit Width
        {
           get { return ViewState.Get<Unit>("Width", Unit.Pixel(700)); }
           set { ViewState.Set<Unit>("Width", value); }
        }

        /// <summary>
        /// The default is never seen on a loaded control, because OnLoad overwrites it on every
        /// request from the current globalization info.
        /// </summary>
        public string DateFormat
        {
            get { return ViewState.Get("DateFormat", "dd/MM/yyyy"); }
            set { ViewState.Set<string>("DateFormat", value); }
        }

        public CultureInfo CultureProvider
        {
            get { return ViewState.Get<CultureInfo>("CultureProvider"); }
            set { ViewState.Set<CultureInfo>("CultureProvider", value); }
        }

        /// <summary>
        /// Set at the end of the first PreRender so that table creation and header localization run
        /// once and are remembered across postbacks.
        /// </summary>
        public bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        /// <summary>
        /// The working copy of the rules that survives postbacks; grid rows and its table rows are
        /// matched by position, not by id.
        /// </summary>
        protected DataSet RecurrenceRules
        {
            get { return ViewState.Get<DataSet>(tableName); }
            set { ViewState.Set<DataSet>(tableName, value); }
        }

        /// <summary>
        /// Event handlers are not kept between requests, so both are wired on every load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var engine = SelleZo.Sequence.Web.WorkflowEngineHttpModule.Engine;
            SelleZo.Sequence.Runtime.WorkflowEngineExtensions.GetCurrentUser(engine);
            this.DateFormat = Sequence.GlobalizationInfo.Current.DateFormat;
            this.CultureProvider = Sequence.GlobalizationInfo.Current.Culture;

            // Exposes the date format to client script as a global dateFormat variable.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "dataformat", string.Format("var dateFormat = \"{0}\";\n", this.DateFormat), true);

            AddRecurrenceRuleButton.Click += new EventHandler(OnAddRecurrenceRuleButton);
            RecurrenceRuleGridView.RowDataBound += new GridViewRowEventHandler(RecurrenceRuleGridViewRowDataBound);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The client callback attached to each row's edit dialog writes into
            // RecurrenceRuleHiddenField by that name, so the field is registered on every render.
            this.RegisterControlOnClient(RecurrenceRuleHiddenField);

            if (!this.Initialized)
            {
                // Header texts in the markup are resource keys replaced here by localized text;
                // running this twice would look up the localized text as a key, which the
                // Initialized guard prevents.
                CreateRecurrenceRulesTable();
                foreach (DataControlField column in RecurrenceRuleGridView.Columns)
                    if (!String.IsNullOrEmpty(column.HeaderText)) {
                        column.HeaderText = Rs.ResourceManager.GetString(column.HeaderText);
                        // Centered columns keep their alignment; the others follow the reading
                        // direction, left for left-to-right and right otherwise.
                        if(column.ItemStyle.HorizontalAlign!= HorizontalAlign.Center)
                            column.ItemStyle.HorizontalAlign = Sequence.GlobalizationInfo.Current.IsLeftToRight ? HorizontalAlign.Left : HorizontalAlign.Right;
                        if(column.HeaderStyle.HorizontalAlign!= HorizontalAlign.Center)
                            column.HeaderStyle.HorizontalAlign = Sequence.GlobalizationInfo.Current.IsLeftToRight ? HorizontalAlign.Left : HorizontalAlign.Right;
                    }
                
                RecurrenceRulesLabel.Text = Rs.ExceptionRules;
                AddRecurrenceRuleButton.Text = Rs.AddExceptionRule;
                RecurrenceRuleGridView.EmptyTableRowText = Rs.NoExceptionRules;
                this.Initialized = true;
            }

            if (this.Height.Value > 0) 
                GridViewPanel.Height = Height;

            GridViewPanel.Width = Width;
    
            // Rebinding on every render makes the grid show rows added or removed by the click
            // handlers that ran earlier in the request.
            InitGrid();

            base.OnPreRender(e);
        }

        /// <summary>
        /// Keeps typed edits before the grid is rebound; if they fail validation the error is
        /// shown, but the new row is still added.
        /// </summary>
        void OnAddRecurrenceRuleButton(object sender, EventArgs e)
        {
            try
            {
               SaveCurrentStatus();
            }
            catch (Exception exception)
            {
                ShowError(exception.Message);
            }

            DataRow dataRow = RecurrenceRules.Tables[tableName].NewRow();
            // A new row starts as a daily rule with an empty name, a fresh id and today as both
            // start and end date.
            dataRow[idColumnName] = Guid.NewGuid();

            DateTime startDate = DateTime.Today;
            DateTime endDate = DateTime.Today;
            dataRow[startDateColumnName] = startDate;
            dataRow[endDateColumnName] = endDate;

            // The id is read back from the row and parsed, so the rule and its row carry the same
            // Guid.
            Sequence.RecurrenceRule recurrenceRule = new Sequence.DailyRecurrenceRule(new Guid(dataRow[idColumnName].ToString()), string.Empty, startDate, endDate);

            // The whole rule is kept as Base64 text so it can live in a string column, ride in
            // ViewState and be passed to the wizard.
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(ms, recurrenceRule);

                ms.Flush();
                ms.Position = 0;
                dataRow[objectColumnName] = Convert.ToBase64String(ms.ToArray());
            }

            RecurrenceRules.Tables[tableName].Rows.Add(dataRow);
        }

        /// <summary>
        /// Fills one grid row from the table row at the same index and builds the edit button's
        /// dialog call from that row's id and serialized rule.
        /// </summary>
        protected void RecurrenceRuleGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
                return;

            Button editButton = (Button)e.Row.FindControl("EditButton");
            ImageButton deleteButton = (ImageButton)e.Row.FindControl("DeleteButton");

            PresentationControls.TextBox nameTextBox = (PresentationControls.TextBox)e.Row.FindControl("NameTextBox");
            PresentationControls.DatePicker startDateDatePicker = (PresentationControls.DatePicker)e.Row.FindControl("StartDateDatePicker");
            PresentationControls.DatePicker endDateDatePicker = (PresentationControls.DatePicker)e.Row.FindControl("EndDateDatePicker");

            DataRow recurrenceRule = RecurrenceRules.Tables[tableName].Rows[e.Row.RowIndex];
            nameTextBox.Text = recurrenceRule[nameColumnName].ToString();

            DateTime startDate;
            DateTime endDate;
            // The columns hold text, so dates are parsed back; TryParse assigns its out argument
            // either way, and a failed parse gives DateTime.MinValue.
            DateTime.TryParse(recurrenceRule[startDateColumnName].ToString(), out startDate);
            DateTime.TryParse(recurrenceRule[endDateColumnName].ToString(), out endDate);

            startDateDatePicker.SelectedDate = startDate;
            endDateDatePicker.SelectedDate = endDate;

            // The localized confirmation text is placed inside a single-quoted script string.
            deleteButton.OnClientClick = "return confirm('" + Rs.DeleteConfirm + "');";

            BusinessCalendarRecurrenceRuleWizardOptions popUpOptions = new BusinessCalendarRecurrenceRuleWizardOptions(this);
            popUpOptions.Id = new Guid(recurrenceRule[idColumnName].ToString());
            popUpOptions.Object = recurrenceRule[objectColumnName].ToString();
            // A row with no stored rule opens the wizard as a new rule.
            popUpOptions.IsNew = recurrenceRule[objectColumnName].ToString() == string.Empty;
            popUpOptions.ClientValueControl = nameTextBox.ClientID;

            // When the dialog returns a value it is stored in the hidden field and true lets the
            // edit button post back; an undefined result (dialog closed without one) returns false
            // and no postback happens.
            popUpOptions.ClientCallback = "function(val) { if (val != undefined) { RecurrenceRuleHiddenField.value = val; return true; } else { return false; } }";
            // Adds the name and dates currently on screen, even if not yet saved, to the wizard
            // URL as name, sdate and edate; only the name is URI-encoded, and the dates go as raw
            // picker text.
            popUpOptions.ClientUrlModifier = "function(url){ ";
            popUpOptions.ClientUrlModifier += " url +='&name='+encodeURIComponent(document.getElementById('" + nameTextBox.ClientID + "').value);";
            popUpOptions.ClientUrlModifier += " url +='&sdate='+document.getElementById('" + startDateDatePicker.ClientID + "').value;";
            popUpOptions.ClientUrlModifier += " url +='&edate='+document.getElementById('" + endDateDatePicker.ClientID + "').value;";
            popUpOptions.ClientUrlModifier += " return url; }";

            editButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(popUpOptions);
        }

        /// <summary>
        /// Takes the wizard's result from the hidden field: Base64 of serialized wizard options
        /// whose Object is the edited rule, also Base64. An empty field means nothing came back and
        /// the method returns at once.
        /// </summary>
        protected void OnRecurrenceRuleButtonClick(object sender, EventArgs e)
        {
            string executionResult = RecurrenceRuleHiddenField.Value;
            if (string.IsNullOrEmpty(executionResult))
                return;
            try
            {
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(executionResult)))
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    // The binder limits the types the formatter may create to those IsAllowed
                    // accepts.
                    serializer.Binder = new RecurrenceRuleBinder();
                    BusinessCalendarRecurrenceRuleWizardOptions options = (BusinessCalendarRecurrenceRuleWizardOptions)serializer.Deserialize(ms);

                    // Rows are matched by id text; if no row matches, nothing changes except the
                    // rebind.
                    foreach (DataRow dataRow in RecurrenceRules.Tables[tableName].Rows)
                        if (dataRow[idColumnName].ToString() == options.Id.ToString())
                        {
                            using (MemoryStream ruleStream = new MemoryStream(Convert.FromBase64String(options.Object.ToString())))
                            {
                                BinaryFormatter ruleSerializer = new BinaryFormatter();
                                ruleSerializer.Binder = new RecurrenceRuleBinder();
                                Sequence.RecurrenceRule recurrenceRule = (Sequence.RecurrenceRule)ruleSerializer.Deserialize(ruleStream);

                                dataRow[nameColumnName] = recurrenceRule.Name;

                                DateTime startDate = DateTime.Today;
                                DateTime endDate = DateTime.Today;
                                // Round-trips the rule's dates through text; a failed parse yields
                                // DateTime.MinValue rather than today.
                                DateTime.TryParse(recurrenceRule.StartDate.ToString(), out startDate);
                                DateTime.TryParse(recurrenceRule.EndDate.ToString(), out endDate);
                                dataRow[startDateColumnName] = startDate;
                                dataRow[endDateColumnName] = endDate;
                            }
                            // The row keeps the wizard's serialized rule, so Save later starts
                            // from the edited rule.
                            dataRow[objectColumnName] = options.Object;
                            break;
                        }

                    RecurrenceRuleGridView.DataBind();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The image button sits in a cell inside the GridViewRow, hence two Parent steps; removing
        /// the row shifts every later row up by one index.
        /// </summary>
        protected void DeleteRecurrenceRule(object sender, EventArgs e)
        {
            GridViewRow row = (GridViewRow)((ImageButton)sender).Parent.Parent;
            int rowIndex = row.RowIndex;

            DataRow dataRow = RecurrenceRules.Tables[tableName].Rows[rowIndex];
            RecurrenceRules.Tables[tableName].Rows.Remove(dataRow);
            RecurrenceRuleGridView.DataBind();
        }

        private void InitGrid()
        {
            RecurrenceRuleGridView.DataSource = RecurrenceRules.Tables[tableName];
            RecurrenceRuleGridView.DataBind();
        }

        /// <summary>
        /// Columns added by name only are of type string, so ids and dates are stored as text; this
        /// is why later code casts cells to string and parses dates.
        /// </summary>
        private void CreateRecurrenceRulesTable()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(tableName);
            ds.Tables[tableName].Columns.Add(idColumnName);
            ds.Tables[tableName].Columns.Add(nameColumnName);
            ds.Tables[tableName].Columns.Add(startDateColumnName);
            ds.Tables[tableName].Columns.Add(endDateColumnName);
            ds.Tables[tableName].Columns.Add(objectColumnName);

            // Reads Definition.Count directly, so Definition must be set before the first render.
            if (this.Definition.Count > 0)
               foreach (Sequence.RecurrenceRule recurrenceRule in this.Definition)
                 {
                    DataRow dataRow = ds.Tables[tableName].NewRow();
                    dataRow[idColumnName] = recurrenceRule.Id;
                    dataRow[nameColumnName] = recurrenceRule.Name;
                    dataRow[startDateColumnName] = recurrenceRule.StartDate;
                    dataRow[endDateColumnName] = recurrenceRule.EndDate;

                    using (MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Serialize(ms, recurrenceRule);

                        ms.Flush();
                        ms.Position = 0;
                        dataRow[objectColumnName] = Convert.ToBase64String(ms.ToArray());
                    }

                    ds.Tables[tableName].Rows.Add(dataRow);
                }

            // An existing DataSet in ViewState is kept, and the table just built is then
            // discarded.
            if (RecurrenceRules == null)
          	  RecurrenceRules = ds;
        }

        /// <summary>
        /// SaveCurrentStatus throws on invalid input before Definition is cleared, so a failed save
        /// leaves Definition unchanged. Rows with no stored rule are skipped, and each row's name
        /// and dates override those inside its rule.
        /// </summary>
        public void Save()
        {
            SaveCurrentStatus();

            this.Definition.Clear();
            foreach (DataRow dataRow in RecurrenceRules.Tables[tableName].Rows)
            {
                if (dataRow[objectColumnName].ToString() != string.Empty)
                {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(dataRow[objectColumnName].ToString())))
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Binder = new RecurrenceRuleBinder();
                        Sequence.RecurrenceRule recurrenceRule = (Sequence.RecurrenceRule)serializer.Deserialize(ms);

                        DateTime startDate = DateTime.Today;
                        DateTime endDate = DateTime.Today;
                        // The direct string cast holds because every column was created as a
                        // string column.
                        DateTime.TryParse((string)dataRow[startDateColumnName], out startDate);
                        DateTime.TryParse((string)dataRow[endDateColumnName], out endDate);
                        if (recurrenceRule.StartDate != startDate)
                           recurrenceRule.StartDate = startDate;
                        if(recurrenceRule.EndDate!=endDate)
                           recurrenceRule.EndDate = endDate;
                        if(recurrenceRule.Name!= dataRow[nameColumnName].ToString())
                        recurrenceRule.Name = dataRow[nameColumnName].ToString();

                        this.Definition.Add(recurrenceRule);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every grid row's name and picked dates into the table row at the same index. An
        /// empty name throws, and so does a start later than the end (start 5 March, end 3 March),
        /// using a localized message. Rows before the failing one are already updated. A picker
        /// with no date counts as today.
        /// </summary>
        void SaveCurrentStatus()
        {
            foreach (GridViewRow gridViewRow in RecurrenceRuleGridView.Rows)
            {
                DataRow dataRow = RecurrenceRules.Tables[tableName].Rows[gridViewRow.RowIndex];
                string name = ((PresentationControls.TextBox)gridViewRow.Cells[0].FindControl("NameTextBox")).Text;
                if (name == string.Empty)
                    throw new Exception(Rs.CalendarTheRuleNameIsEmpty);
                dataRow[nameColumnName] = name;
                DateTime startDate = DateTime.Today;
                DateTime endDate = DateTime.Today;
                
                PresentationControls.DatePicker startDateDatePicker = (PresentationControls.DatePicker)gridViewRow.Cells[0].FindControl("StartDateDatePicker");
                PresentationControls.DatePicker endDateDatePicker = (PresentationControls.DatePicker)gridViewRow.Cells[0].FindControl("EndDateDatePicker");

                if (startDateDatePicker.SelectedDate.HasValue)
                    startDate = startDateDatePicker.SelectedDate.Value;
                if (endDateDatePicker.SelectedDate.HasValue)
                    endDate = endDateDatePicker.SelectedDate.Value;
                if (startDate > endDate)
                    throw new Exception(Rs.CalendarTheStartDateShouldBeLessOrEqualThanEndDate);

                dataRow[startDateColumnName] = startDate;
                dataRow[endDateColumnName] = endDate;
            }
        }

        /// <summary>
        /// Resolves each serialized type by name and throws SerializationException with the type
        /// name when it cannot be found or IsAllowed rejects it; every deserialization in the list
        /// and in the wizard uses it.
        /// </summary>
        internal sealed class RecurrenceRuleBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException(typeName);
                return type;
            }

            /// <summary>
            /// Checks arrays by their element type and generic types by all their arguments. It
            /// then accepts any namespace starting with the text SelleZo.Sequence, the listed
            /// collection types, generic collections and Nullable, and plain value types. For
            /// example, List&lt;Guid&gt; passes because Guid is accepted; Dictionary&lt;string,
            /// object&gt; fails on object.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;
                if (type.Namespace != null && type.Namespace.StartsWith("SelleZo.Sequence", StringComparison.Ordinal))
                    return true;
                // The wizard options carry their query string (an HttpValueCollection with its comparer
                // and ArrayList values) and Unit sizes.
                if (typeof(System.Collections.Specialized.NameValueCollection).IsAssignableFrom(type) || type == typeof(System.Collections.ArrayList)
                    || typeof(StringComparer).IsAssignableFrom(type) || type == typeof(Unit))
                    return true;
                if (type.IsGenericType)
                    return type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
            }
        }

        /// <summary>
        /// Both overloads pass the error to the page's IUIService.
        /// </summary>
        private void ShowError(string error) { this.GetService<IUIService>().ShowError(error); }
        private void ShowError(Exception error) { this.GetService<IUIService>().ShowError(error); }
    }
}
