/*
 * Edits a custom message type's name, URL and icon inside the TableUpdatePage master. The
 * definition is fetched by Id on first access and kept in view state, so postbacks reuse it
 * without reloading. LoadData copies it into the text boxes. The update handler copies the text
 * boxes back, calls AdministrationService.UpdateSystemDefinition and redirects. A server validator
 * rejects a name that another type already uses, and types whose Id is in a fixed list are shown
 * read-only with the update button hidden.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Generic;

using Forms = SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Studio.Resources;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.Tables
{
	using Label = System.Web.UI.WebControls.Label; using TextBox = System.Web.UI.WebControls.TextBox; // the page's own web controls
	public class UpdateCustomMessageType : TableUpdateBasePage
	{
        /// <summary>
        /// new hides the base page's lblTitle with this page's own label.
        /// </summary>
        protected new Label lblTitle;
        protected Label Label1;
        protected Label lblTableName;
        protected Label IdLabel;
        protected TextBox IdTextBox;
        protected Label NameLabel;
        protected TextBox NameTextBox;
        protected CustomValidator CustomValidator1;
        protected Label IconLabel;
        protected TextBox IconTextBox;
        protected Label UrlLabel;
        protected TextBox UrlTextBox;

		#region Private Members

		/// <summary>
		/// Ids of message types that OnPreRender locks against editing.
		/// </summary>
		private List<Guid> systemTypes = new List<Guid>()
			{
				new Guid("F883F524-2707-4959-8713-08B4D504B238"),
				new Guid("100215E0-AB4C-4D11-BB7C-0FC313248895"),
				new Guid("E966270A-8759-45CD-B222-3CAB5A7F0DB0"),
				new Guid("E993B9F3-3A3F-4DE6-B38B-A086A1729CA1"),
				new Guid("67244068-B77E-410D-B26D-E34A607514FD")
			};
		#endregion


		#region Properties

		/// <summary>
		/// Gets a reference to the <see cref="TableUpdatePage">TableUpdateMaster</see>.
		/// </summary>
		/// <value>
		/// A reference to the <see cref="TableUpdatePage">TableUpdateMaster</see>.
		/// </value>
		public new TableUpdatePage Master
		{
			get { return (TableUpdatePage)base.Master; }
		}

		/// <summary>
		/// Gets the <see cref="CustomMessageTypeDefinition">CustomMessageTypeDefinition</see> being edited.
		/// </summary>
		/// <value>
		/// The current <see cref="CustomMessageTypeDefinition">CustomMessageTypeDefinition</see>.
		/// </value>
		/// <remarks>
		/// Executes <see cref="EnsureDefinition">EnsureDefinition</see> before returning.
		/// </remarks>
		public CustomMessageTypeDefinition Definition
		{
			get
			{
				this.EnsureDefinition();

				// Since every read calls EnsureDefinition first, the first read on a request
				// without a stored definition loads it, and later reads, including on postback,
				// return the copy held in view state.
				return this.ViewState.Get<CustomMessageTypeDefinition>("Definition");
			}
		}
		#endregion

		#region Overridden members

		/// <summary>
		/// Creates child controls.
		/// </summary>
		/// <remarks>
		/// Subscribes to the <see cref="TableUpdatePage.UpdateButtonClick">TableUpdateMaster.UpdateButtonClick</see> event.
		/// </remarks>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Subscribes after base.CreateChildControls; the handler does nothing unless the page
			// is valid.
			this.Master.UpdateButtonClick += new EventHandler<EventArgs>(this.OnUpdateButtonClick);
		}

		private void OnUpdateButtonClick(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}

			// Changes the definition held in view state in place, then saves it against this
			// table's TableId. Only ThreadAbortException is caught here, so any other save failure
			// propagates out of the handler.
			this.Definition.Name = this.NameTextBox.Text;
			this.Definition.Url = this.UrlTextBox.Text;
			this.Definition.Icon = this.IconTextBox.Text;

			try
			{
				this.AdministrationService.UpdateSystemDefinition(this.Definition, this.TableId);
				this.RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException)
			{ }

		}


		#endregion

		#region Methods


		/// <summary>
		/// Ensures that the <see cref="Definition">definition</see> property is initialized.
		/// </summary>
		private void EnsureDefinition()
		{
			if (this.ViewState.Get<CustomMessageTypeDefinition>("Definition") == null)
			{
				CustomMessageTypeDefinition definition = CustomMessageTypeDefinition.GetCustomType(this.DefinitionService.DataManager, this.Id);

				this.ViewState.Set<CustomMessageTypeDefinition>("Definition", definition);
			}
		}

		/// <summary>
		/// Loads the database objects details.
		/// </summary>
		/// <remarks>
		/// Sets the <see cref="UpdateCustomMessageType#IdTextBox">IdTextBox</see>, <see cref="UpdateCustomMessageType#NameTextBox">NameTextBox</see>, <see cref="UpdateCustomMessageType#UrlTextBox">UrlTextBox</see> and <see cref="UpdateCustomMessageType#IconTextBox">IconTextBox</see> properties.
		/// </remarks>
		protected override void LoadData()
		{
			base.LoadData();

			// The Id is only displayed; the save path never reads IdTextBox back.
			this.IdTextBox.Text = this.Definition.Id.ToString();
			this.NameTextBox.Text = this.Definition.Name;
			this.UrlTextBox.Text = this.Definition.Url;
			this.IconTextBox.Text = this.Definition.Icon;
		}


		protected override void SetTitles()
		{
			base.SetTitles();

			this.lblTitle.Text = RsFieldLabels.UpdateTable;
			this.lblTableName.Text = RsTableNames.CustomMessageTypes;
		}

		/// <summary>
		/// Sets the page's labels.
		/// </summary>
		/// <remarks>
		/// Sets the <see cref="UpdateCustomMessageType#NameLabel">NameLabel</see> and <see cref="UpdateCustomMessageType#IdLabel">IdLabel</see> properties.
		/// </remarks>
		protected override void SetLabels()
		{
			base.SetLabels();

			this.NameLabel.Text = RsFieldLabels.Name;
			this.IdLabel.Text = RsFieldLabels.TypeId;
			this.UrlLabel.Text = RsFieldLabels.Url;
			this.IconLabel.Text = RsFieldLabels.Icon;
		}

		protected override void RegisterJavascriptVariables()
		{
			StringBuilder builder = new StringBuilder();

			// Writes the script straight into the response instead of registering it, declaring
			// the nameEmpty message for client script.
			builder.Append("<script type=\"text/javascript\">\n<!--\n\t");
			builder.AppendFormat("var nameEmpty = \"{0}\";\n\t", RsAlerts.NameEmpty);
			builder.Append("//-->\n</script>\n");

			this.Response.Write(builder.ToString());
		}

		#endregion Methods

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.RegisterControlOnClient(this.NameTextBox);

			// A definition whose Id is in systemTypes gets all four inputs disabled and the update
			// button hidden. Reading Definition here loads it if it has not been loaded yet.
			if (this.systemTypes.Any(g => g == this.Definition.Id))
			{
				this.Master.UpdateButtonVisible = false;
				this.IdTextBox.Enabled = false;
				this.NameTextBox.Enabled = false;
				this.UrlTextBox.Enabled = false;
				this.IconTextBox.Enabled = false;
			}
		}


		protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
		{
			// Valid when no other type, meaning one with a different Id, has the same name
			// ignoring case. Renaming to "orders" fails if another type is named "Orders", while
			// keeping this type's own name passes.
			args.IsValid = !CustomMessageTypeDefinition.GetCustomMessageTypes(this.DefinitionService.DataManager).Any(d => d.Id != this.Id && String.Compare(d.Name, args.Value, true) == 0);
		}
	}
}
