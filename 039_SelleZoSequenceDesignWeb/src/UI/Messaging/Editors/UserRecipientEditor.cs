namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using System;

	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Linq;
	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Forms.Web.UI.Controls;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Web.Security;
	using SelleZo.Sequence.Web.UI;

	using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;
	using DataSource = SelleZo.Sequence.Forms.Web.UI.Controls.DataSource;

    /// <summary>
    /// A control for editing the <see cref="Recipient"/> for the <see cref="UserRecipient"/> type.
    /// </summary>
    public class UserRecipientEditor : ComboBoxRecipientEditor
    {
        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            EmptyMessage = "Select a User";

            // The handler fills the NameLabel and DescriptionLabel in each item's template with
            // the name and email.
            ItemDataBound += OnItemDataBound;

            DataSource usersDataSource = new DataSource
            {
                ID = "dsUsersDataSource",
                AutoSort = true,
                QueryName = "ViewActiveEmployees",
                OrderBy = "Name"
            };
            usersDataSource.ContextCreating += OnContextCreating;

            DataManagerControlProxy usersDataManager = new DataManagerControlProxy
            {
                ID = "dmUsersDataManager"
            };

            DataSourceID = "dsUsersDataSource";
            DataValueField = "Id";
            DataTextField = "Name";
            DataDescriptionField = "Email";

            Controls.Add(usersDataSource);

            Controls.Add(usersDataManager);

            ChildControlsCreated = true;
        }

        /// <summary>
        /// Called when an item is data bound to the combo box.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An <see cref="RadComboBoxItemEventArgs"/> that contains the event data.</param>
        private void OnItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            // Each bound item is expected to be an IDataRow; any other item type makes this cast
            // throw.
            IDataRow dataRow = (IDataRow)e.Item.DataItem;

            Label nameLabel = e.Item.FindControl<Label>("NameLabel");
            Label descriptionLabel = e.Item.FindControl<Label>("DescriptionLabel");

            nameLabel.Text = dataRow.Field<string>("Name");
            descriptionLabel.Text = dataRow.Field<string>("Email");
        }

        /// <summary>
        /// Called when an <see cref="EntityDataSource"/> needs a data context created.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A <see cref="EntityDataSourceContextEventArgs"/> that contains the event data.</param>
        private void OnContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            var dataModel = GetService<IEntityDataModelService>().GetDataModel((EntityNamespace)"sys:Employees");

            e.DataContext = DataContextManager.CreateDataContext(dataModel, this);
        }

        /// <summary>
        /// Updates this control state from the supplied <see cref="Recipient"/>.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to set.</param>
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(UserRecipient), recipient);

            EnsureChildControls();

            UserRecipient userRecipient = (UserRecipient)recipient;

            Recipient = userRecipient;

            // A name wrapped in question marks on both ends, such as "?x?", is not shown as a user
            // and goes to the base handling instead.
            if (!String.IsNullOrEmpty(userRecipient.Name) && (!userRecipient.Name.StartsWith("?") || !userRecipient.Name.EndsWith("?")))
            {
                SelectedValue = userRecipient.UserId.ToString();
                Text = userRecipient.Name;
            }
            else
            {
                base.SetRecipient(recipient);
            }
        }

        /// <summary>
        /// Updates the supplied <see cref="Recipient"/> from this control state.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to save.</param>
        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(UserRecipient), recipient);

            EnsureChildControls();

            UserRecipient userRecipient = (UserRecipient)recipient;

			int userId;
			// A non-numeric or empty selection leaves the existing UserId unchanged.
			if (Int32.TryParse(SelectedValue, out userId))
			{
				userRecipient.UserId = userId;
			}
        }
    }
}
