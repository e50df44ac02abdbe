/*
 * Edits a group's name, mailbox, calendar, cost per person and permission-inheritance flag inside
 * a reusable user control. The host assigns a Group to DataSource, which is kept in ViewState, and
 * calls DataBind to copy it into the controls, or calls SelectDefaultCalendar for a new group.
 * After postback it reads the edited values back through the read-only properties and subscribes
 * to Save. The calendar list comes through a data manager whose provider loads all associations of
 * the "sys:Calendars" queries.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class GroupPropertiesControl : SequenceUserControl
	{
		#region Proprerties

		public int ParentGroupId
		{
			get
			{
				// Defaults to 0 when never set, and lives in ViewState so it survives postbacks.
				if (ViewState["ParentGroupId"] == null)
				{
					ViewState["ParentGroupId"] = 0;
				}

				return (int)ViewState["ParentGroupId"];
			}

			set
			{
				ViewState["ParentGroupId"] = value;
			}
		}

		public string Name
		{
			get
			{
				return NameTextBox.Text;
			}
		}

		public string Mailbox
		{
			get
			{
				return MailboxTextBox.Text;
			}
		}
		
		public Guid CalendarId
		{
			get
			{
				// new Guid throws a FormatException if the combo's selected value is not in GUID
				// form, for example when nothing is selected.
				return new Guid(CalendarComboBox.SelectedValue);
			}
		}

		public decimal CostPerPerson
		{
			get
			{
				// An empty cost box yields 0.
				return (decimal)(CostPerPersonTextBox.Value ?? 0);
			}
		}

		/// <summary>
		/// Calendar that SelectDefaultCalendar preselects.
		/// </summary>
		private static Guid DefaultCalendarId = new Guid("64671F30-5B21-4DC2-A897-CA381063803F");

		public bool InheritsPermissionsFromParent
		{
			get
			{
				return InheritPermissionsCheckBox.Checked;
			}
		}

		public bool DisplayInheritsPermissionsFromParent
		{
			get
			{
				return InheritFromParentPanel.Visible;
			}

			set
			{
				// Shows or hides the whole inheritance panel, checkbox included.
				InheritFromParentPanel.Visible = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the DataSource.
		/// </summary>
		public Group DataSource
		{
			get
			{
				return (Group)ViewState["DataSource"];
			}

			set
			{
				ViewState["DataSource"] = value;
			}
		}

		public override void DataBind()
		{
			// The base bind runs first, so the calendar combo has its items before a value is
			// chosen; with no DataSource only this bind happens.
			base.DataBind();

			if (DataSource == null)
				return;

			Group group = DataSource;
			
			NameTextBox.Text = group.DisplayName;
			MailboxTextBox.Text = group.Email;
			CalendarComboBox.TrySetSelectedValue(group.CalendarId.ToString());
			// The decimal cost is shown through a double-valued box; CostPerPerson converts it
			// back.
			CostPerPersonTextBox.Value = (double)group.CostPerPerson;
		}

		private EntityNamespace EntityNamespace = "sys:Calendars";

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			NameLabel.Text = RsText.Name;
			MailboxLabel.Text = RsText.Mailbox;
			CalendarLabel.Text = RsText.Calendar;
			InheritPermissionsCheckBox.Text = RsText.InheritsPermissionsFromParentGroup;

			SaveButton.Text = RsButtons.Save;
			btnClose.Value = RsButtons.Close;

			NameRequiredFieldValidator.ErrorMessage = RsAlerts.GroupNameEmpty;

			CostPerPersonLabel.Text = RsText.CostPerPerson; 
		}

		internal void SelectDefaultCalendar()
		{
			// Binds the child controls so the calendar list is filled, then picks the default
			// calendar instead of a group's own.
			base.DataBind();
			CalendarComboBox.TrySetSelectedValue(DefaultCalendarId.ToString());
		}

		#region Events

		public event EventHandler Save
		{
			add
			{
				// Handlers attach directly to SaveButton.Click, so their sender is the button, not
				// this control.
				SaveButton.Click += value;
			}

			remove
			{
				SaveButton.Click -= value;
			}
		}

		#endregion

		protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
		{
			var entityDataModelService = GetService<IEntityDataModelService>();
            // Supplies the data manager with a context manager built on the "sys:Calendars" model.
            var model = entityDataModelService.GetDataModel(EntityNamespace);
			e.DataContextManager = new TableDataContextManager(model, this);
		}

		class TableDataContextManager : DataContextManager
		{
			internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
			{
			}

			protected override IEntityProvider CreateQueryProvider(EntityModel model)
			{
				// Adds every association of each query's element type in the default container to
				// the load options, so related entities come back with the query.
				var provider = base.CreateQueryProvider(model);

				EntityLoadOptions options = provider.LoadOptions;
			    foreach (var q in model.DefaultContainer.Queries)
			    {
			        foreach (var association in q.ElementType.Associations)
			        {
			            options.Include(association);
			        }
			    }

				return provider;
			}
		}
	}
}
