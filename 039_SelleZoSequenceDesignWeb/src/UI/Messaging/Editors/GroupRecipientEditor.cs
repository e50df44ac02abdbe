/*
 * Combo box recipient editor for choosing an organization group for a DepartmentRecipient.
 * CreateChildControls adds a data source that runs the ViewOrganizations query sorted by Name, and
 * its data context is built from the sys:Organizations model when the source asks for it. The
 * combo binds to that source with Id as value, Name as text and Path as description. SetRecipient
 * selects the stored group by OrgId and name, and Save writes back a numeric selection.
 */
using System;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.UI;
using DataSource = SelleZo.Sequence.Forms.Web.UI.Controls.DataSource;
using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class GroupRecipientEditor : ComboBoxRecipientEditor
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            EmptyMessage = "Select a Group";
            ItemDataBound += OnItemDataBound;

            DataSource dataSource = new DataSource
                {
                    ID = "dsGroupsDataSource",
                    AutoSort = true,
                    QueryName = "ViewOrganizations",
                    OrderBy = "Name"
                };

            dataSource.ContextCreating += OnContextCreating;

            DataManagerControlProxy dataManager = new DataManagerControlProxy
                {
                    ID = "dmGroupsDataManager"
                };

            // Must equal the data source ID above.
            DataSourceID = "dsGroupsDataSource";
            DataValueField = "Id";
            DataTextField = "Name";
            DataDescriptionField = "Path";

            Controls.Add(dataSource);
            Controls.Add(dataManager);

            ChildControlsCreated = true;
        }

        /// <summary>
        /// Each bound item's DataItem must be an IDataRow. Its Name and Path fill the item's
        /// NameLabel and DescriptionLabel.
        /// </summary>
        private void OnItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            IDataRow dataRow = (IDataRow)e.Item.DataItem;

            Label name = UIExtensions.FindControl<Label>(e.Item, "NameLabel");
            Label description = UIExtensions.FindControl<Label>(e.Item, "DescriptionLabel");

            name.Text = dataRow.Field<string>("Name");
            description.Text = dataRow.Field<string>("Path");
        }

        /// <summary>
        /// Runs when the data source creates its context, and resolves the model through the page
        /// services.
        /// </summary>
        private void OnContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            EntityDataModel dataModel = GetService<IEntityDataModelService>().GetDataModel("sys:Organizations");
            e.DataContext = DataContextManager.CreateDataContext(dataModel, this);
        }

        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(DepartmentRecipient), recipient);

            EnsureChildControls();
            DepartmentRecipient departmentRecipient = (DepartmentRecipient)recipient;
            Recipient = departmentRecipient;

            // A stored name selects directly unless it both starts and ends with "?". For example,
            // "Sales" or "?Sales" selects the OrgId and shows the name, while "?Sales?" or an
            // empty name falls through to the base, which restores posted input.
            if (!string.IsNullOrEmpty(departmentRecipient.Name))
            {
                if (!departmentRecipient.Name.StartsWith("?") || !departmentRecipient.Name.EndsWith("?"))
                {
                    SelectedValue = departmentRecipient.OrgId.ToString();
                    Text = departmentRecipient.Name;

                    return;
                }
            }

            base.SetRecipient(recipient);
        }

        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(DepartmentRecipient), recipient);

            EnsureChildControls();

            // A selection that is not numeric, or is empty, leaves OrgId unchanged. For example,
            // "42" stores 42, and "" stores nothing.
            int orgId;
            if (int.TryParse(SelectedValue, out orgId))
                ((DepartmentRecipient)recipient).OrgId = orgId;
        }
    }
}
