using System;

using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents an activity that contains an entity data model definition.
    /// </summary>
    public interface IEntityBoundActivity
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the entity data model.
        /// </summary>
        /// <value>
        /// The entity data model.
        /// </value>
        EntityDataModel DataModel { get; }
    }
}
