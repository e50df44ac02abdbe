/*
 * Provides the input form for a department group's name, mailbox, calendar, cost per person and
 * permission inheritance. A host sets DataSource to a Group and calls DataBind to fill the inputs;
 * alternatively, SelectDefaultCalendar preselects a fixed calendar. The entered values are read
 * back through the read-only properties when the save button's click, exposed as the Save event,
 * fires. The calendar choices come from sys:Calendars through dmDataManager, whose data context
 * manager loads every association of each query's element type along with it.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using ComboBox=SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox;
using Literal=System.Web.UI.WebControls.Literal;
using Resources=SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using Workflow=SelleZo.Sequence.Workflow;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class GroupPropertiesControl : SequenceUserControl
    {
        protected DataManagerControl dmDataManager;
        protected System.Web.UI.WebControls.Label NameLabel;
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;
        protected System.Web.UI.WebControls.Label MailboxLabel;
        protected System.Web.UI.WebControls.TextBox MailboxTextBox;
        protected System.Web.UI.WebControls.Label CalendarLabel;
        protected ComboBox CalendarComboBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsCalendars;
        protected System.Web.UI.WebControls.Label CostPerPersonLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox CostPerPersonTextBox;
        protected System.Web.UI.WebControls.Panel InheritFromParentPanel;
        protected System.Web.UI.WebControls.CheckBox InheritPermissionsCheckBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveButton;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button btnClose;

        /// <summary>
        /// The fixed calendar id that SelectDefaultCalendar selects.
        /// </summary>
        private static readonly Guid DefaultCalendarId = new Guid("64671F30-5B21-4DC2-A897-CA381063803F"); //The default calendarId is a constant value

        /// <summary>
        /// Defaults to 0 and is kept in view state; the 0 is written there on the first read if no
        /// value is present.
        /// </summary>
        public int ParentGroupId
        {
            get
            {
                if (ViewState["ParentGroupId"] == null)
                {
                    ViewState["ParentGroupId"] = 0;
                }
                return ((int)ViewState["ParentGroupId"]);
            }
            set { ViewState["ParentGroupId"] = value; }
        }

        private EntityNamespace EntityNamespace = (EntityNamespace)"sys:Calendars";

        public String Name
        {
            get { return NameTextBox.Text; }
        }

        public String Mailbox
        {
            get { return MailboxTextBox.Text; }
        }

        /// <summary>
        /// The combo's selected value must be a GUID string; an empty or non-GUID selection makes
        /// the Guid constructor throw.
        /// </summary>
        public Guid CalendarId
        {
            get { return new Guid(CalendarComboBox.SelectedValue); }
        }

        public decimal CostPerPerson
        {
            // A null Value becomes 0 before the conversion to decimal.
            get { return (Decimal)(CostPerPersonTextBox.Value ?? 0); }
        }

        public Boolean InheritsPermissionsFromParent
        {
            get { return InheritPermissionsCheckBox.Checked; }
        }

        public Boolean DisplayInheritsPermissionsFromParent
        {
            get { return InheritFromParentPanel.Visible; }
            set { InheritFromParentPanel.Visible = value; }
        }

        /// <summary>
        /// Hides the base DataSource. The group is kept in view state so it is still known on
        /// postbacks, where OnPreRender uses it to decide whether the inheritance panel shows.
        /// </summary>
        new public Group DataSource
        {
            get { return (Group)ViewState["DataSource"]; }
            set { ViewState["DataSource"] = value; }
        }

        /// <summary>
        /// Subscribing to Save adds the handler straight to SaveButton.Click, so handlers receive
        /// the button as sender.
        /// </summary>
        new public event EventHandler Save
        {
            add { SaveButton.Click += value; }
            remove { SaveButton.Click -= value; }
        }

        /// <summary>
        /// The base binding runs first. If a DataSource is set, the inputs are then overwritten
        /// with the group's values; with none, the inputs keep whatever they held.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            if (DataSource != null)
            {
                Group group = DataSource;

                NameTextBox.Text = group.DisplayName;
                MailboxTextBox.Text = group.Email;
                CalendarComboBox.TrySetSelectedValue(group.CalendarId.ToString());
                // The group's cost is converted to double for the numeric box; CostPerPerson
                // converts it back to decimal.
                CostPerPersonTextBox.Value = (Double)group.CostPerPerson;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            NameLabel.Text = Resources.RsText.Name;
            MailboxLabel.Text = Resources.RsText.Mailbox;
            CalendarLabel.Text = Resources.RsText.Calendar;
            InheritPermissionsCheckBox.Text = Resources.RsText.InheritsPermissionsFromParentGroup;
            SaveButton.Text = Resources.RsButtons.Save;
            btnClose.Value = Resources.RsButtons.Close;
            NameRequiredFieldValidator.ErrorMessage = Resources.RsAlerts.GroupNameEmpty;
            CostPerPersonLabel.Text = Resources.RsText.CostPerPerson;

            // A missing or unparsable setting leaves supportsInheritFromParent false. The panel
            // shows only when the setting is true and no group is bound: "true" with DataSource
            // null shows it, and "true" with a group hides it.
            Boolean.TryParse(ConfigurationManager.AppSettings["SelleZo.Sequence.Security.SupportsOrganizationBasedAuthorization"], out bool supportsInheritFromParent);
            InheritFromParentPanel.Visible = supportsInheritFromParent && DataSource == null;
        }

        protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            // The calendar model is loaded for the sys:Calendars namespace and wrapped in
            // TableDataContextManager, with this control as the service provider.
            EntityDataModel model = GetService<IEntityDataModelService>().GetDataModel(EntityNamespace);
            e.DataContextManager = new TableDataContextManager(model, this);
        }

        #region Query provider overrides

        private class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            /// <summary>
            /// Every association of each query's element type in the default container is added to
            /// the load options, so related entities load together with the queried ones.
            /// </summary>
            protected override SelleZo.Sequence.Linq.IEntityProvider CreateQueryProvider(EntityModel model)
            {
                SelleZo.Sequence.Linq.IEntityProvider dataContext = base.CreateQueryProvider(model);
                SelleZo.Sequence.Linq.EntityLoadOptions options = dataContext.LoadOptions;

                foreach (EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (EntityAssociation a in query.ElementType.Associations)
                    {
                        options.Include(a);
                    }
                }

                return dataContext;
            }
        }

        #endregion

        internal void SelectDefaultCalendar()
        {
            // Calls the base DataBind, not this class's override, so no group values are copied
            // into the inputs. The calendar list is bound before the fixed default is selected.
            base.DataBind();
            CalendarComboBox.TrySetSelectedValue(DefaultCalendarId.ToString());
        }
    }
}
