namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using System;
	using System.Linq;

	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Design.Commands;
	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Obs;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Web.Security;
	using SelleZo.Sequence.Forms.Web.UI.Controls;
	using SelleZo.Sequence.Web.UI;

	using DataSource = SelleZo.Sequence.Forms.Web.UI.Controls.DataSource;

    /// <summary>
    /// A control for editing the <see cref="Recipient"/> for the <see cref="ObsRoleRecipient"/> type.
    /// </summary>
    public class ObsRoleRecipientEditor : ComboBoxRecipientEditor
    {
        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            EmptyMessage = "Select an Employee Role";

            // The data source is looked up by this ID through DataSourceID below, so the two
            // strings must stay equal.
            DataSource rolesDataSource = new DataSource
            {
                ID = "dsRolesDataSource",
                AutoSort = true,
                QueryName = "EmployeeTitles",
                OrderBy = "Alias"
            };
            // The entity data source needs a data context built from the employees data model
            // before it can run the EmployeeTitles query.
            rolesDataSource.ContextCreating += OnContextCreating;

            DataManagerControlProxy rolesDataManager = new DataManagerControlProxy
            {
                ID = "dmRolesDataManager"
            };

            // Role names are stored as values and their aliases are shown; Save writes the
            // selected name back to the recipient.
            this.DataSourceID = "dsRolesDataSource";
            this.DataValueField = "Name";
            this.DataTextField = "Alias";
            
            Controls.Add(rolesDataSource);

            Controls.Add(rolesDataManager);
        }

        /// <summary>
        /// Called when a <see cref="EntityDataSource"/> needs a data context creatd.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A <see cref="EntityDataSourceContextEventArgs"/> that contains the event data.</param>
        private void OnContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            // The context is always built from the "sys:Employees" data model, whatever query the
            // data source runs.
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
            Guard.ArgumentIsOfType("recipient", typeof(ObsRoleRecipient), recipient);

            // Child controls must exist before SelectedValue and Text are set, or the values would
            // be lost when the controls are created later.
            EnsureChildControls();

            ObsRoleRecipient obsRoleRecipient = (ObsRoleRecipient)recipient;

            Recipient = obsRoleRecipient;

            // An empty role name leaves the combo box unselected so the empty message shows.
            if (!String.IsNullOrEmpty(obsRoleRecipient.RecipientOrganizationRoleName))
            {
                var orgRole = GetService<IObsService3>().GetOrganizationRoleByName(obsRoleRecipient.RecipientOrganizationRoleName);
                // A role name that no longer resolves also leaves the selection empty rather than
                // showing a stale value.
                if (orgRole != null)
                {
                    this.SelectedValue = orgRole.RoleName;
                    this.Text = orgRole.RoleTitle;
                }
            }
        }

        /// <summary>
        /// Updates the supplied <see cref="Recipient"/> from this control state.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to save.</param>
        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRoleRecipient), recipient);

            EnsureChildControls();

            ObsRoleRecipient obsRoleRecipient = (ObsRoleRecipient)recipient;

            // An unselected combo box writes its empty SelectedValue back, which clears any
            // earlier role name.
            obsRoleRecipient.RecipientOrganizationRoleName = this.SelectedValue;
        }
    }
}
