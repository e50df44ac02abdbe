using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    using Security;

    /// <summary>
    /// Represents the default recipients picker definition.
    /// </summary>
    public sealed class DefaultRecipientPickerDefinition : RecipientPickerDefinition
    {
        private RecipientPickerListCollection lists;

        /// <summary>
        /// The single shared instance is created eagerly when the type is first used. The private
        /// constructor prevents any other instances.
        /// </summary>
        private static RecipientPickerDefinition instance = new DefaultRecipientPickerDefinition();

        /// <summary>
        /// Gets default recipients picker definition instance.
        /// </summary>
        /// <value>The instance.</value>
        public static RecipientPickerDefinition Instance
        {
            get
            {
                return instance;
            }
        }

        private DefaultRecipientPickerDefinition()
        {
            // The three built-in lists are added here in a fixed order, and this is the only place
            // they are added.
            this.lists = new DefaultRecipientPickerListCollection(this);

            this.lists.Add(new AllUsersRecipientPickerList() { Name = "All Users" });
            this.lists.Add(new AllDepartmentsRecipientPickerList() { Name = "All Departments" });
            this.lists.Add(new AllOrganizationRolesRecipientPickerList() { Name = "All Organization Roles" });
        }

        /// <summary>
        /// Clear, remove and change notifications are overridden to do nothing, and ReplaceItem
        /// reports success without replacing anything, so the built-in lists persist after
        /// construction. Add is not overridden.
        /// </summary>
        private sealed class DefaultRecipientPickerListCollection : RecipientPickerListCollection
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DefaultRecipientPickerListCollection" /> class.
            /// </summary>
            /// <param name="owner">The owner of this instance.</param>
            public DefaultRecipientPickerListCollection(DefaultRecipientPickerDefinition owner)
                    : base("RecipientPickerLists", owner)
            {
            }

            protected override void ClearItems()
            {
            }

            protected override void OnCollectionChanged(WorkflowElementCollectionChangeEventArgs e)
            {
            }

            protected override void OnCollectionChanging(WorkflowElementCollectionChangeEventArgs e)
            {
            }

            protected override void RemoveItem(RecipientPickerList item)
            {
            }

            internal override bool ReplaceItem(Sequence.WorkflowElement oldItem, Sequence.WorkflowElement newItem)
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the collection of recipient picker lists defined in this workflow definition.
        /// </summary>
        /// <value>The collection of recipient picker lists defined in this workflow definition.</value>
        public sealed override RecipientPickerListCollection RecipientPickerLists
        {
            get { return this.lists; }
        }
    }


}
