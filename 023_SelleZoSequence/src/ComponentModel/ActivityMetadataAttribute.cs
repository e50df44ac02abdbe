namespace SelleZo.Sequence.ComponentModel
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents metadata about an activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityMetadataAttribute : Attribute
    {
        private readonly string guid;
        private readonly string defaultNamePrefix;
        private readonly bool canStartWorkflowManually;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityMetadataAttribute"/> class.
        /// </summary>
        /// <param name="guid">The GUID that identifies the activity type.</param>
        public ActivityMetadataAttribute(string guid)
            : this(guid, null, true)
        {
            // This repeats the work of the chained constructor, which already runs first,
            // validates the same argument and assigns the same field.
            Guard.ArgumentNotNullOrEmpty("guid", guid);
            this.guid = guid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityMetadataAttribute"/> class.
        /// </summary>
        /// <param name="guid">The GUID that identifies the object.</param>
        /// <param name="defaultNamePrefix">The default name prefix.</param>
        public ActivityMetadataAttribute(string guid, string defaultNamePrefix)
            : this(guid, defaultNamePrefix, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityMetadataAttribute"/> class.
        /// </summary>
        /// <param name="guid">The GUID that identifies the object.</param>
        /// <param name="canStartWorkflowManually">A value indicating whether the activity can start a workflow manually.</param>
        public ActivityMetadataAttribute(string guid, bool canStartWorkflowManually)
            : this(guid, null, canStartWorkflowManually)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityMetadataAttribute"/> class.
        /// </summary>
        /// <param name="guid">The GUID that identifies the object.</param>
        /// <param name="defaultNamePrefix">The default name prefix.</param>
        /// <param name="canStartWorkflowManually">A value indicating whether the activity can start a workflow manually.</param>
        public ActivityMetadataAttribute(string guid, string defaultNamePrefix, bool canStartWorkflowManually)
        {
            // A null or empty GUID is rejected here, so every overload enforces the check through
            // this constructor.
            Guard.ArgumentNotNullOrEmpty("guid", guid);
            this.guid = guid;
            // A null prefix is allowed and is the value given by the overloads that omit it.
            this.defaultNamePrefix = defaultNamePrefix;
            // Overloads that omit this flag pass true, so activities can start a workflow manually
            // unless the flag is set to false.
            this.canStartWorkflowManually = canStartWorkflowManually;
        }

        /// <summary>
        /// Gets the GUID for the activity type.
        /// </summary>
        /// <value>A string value representing the GUID.</value>
        public string Guid
        {
            get { return this.guid; }
        }

        /// <summary>
        /// Gets the default name prefix for the activity type.
        /// </summary>
        /// <value>A string value representing the prefix.</value>
        public string DefaultNamePrefix
        {
            get { return this.defaultNamePrefix; }
        }

        /// <summary>
        /// Gets a value indicating whether the activity can start a workflow manually.
        /// </summary>
        /// <value>A <see cref="System.Boolean"/> value that indicates the capability of the activity.</value>
        public bool CanStartWorkflowManually
        {
            get { return this.canStartWorkflowManually; }
        }
    }
}
