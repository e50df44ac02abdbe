using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Internal
{
    /// <summary>
    /// Represents a mutable collection of <see cref="WorkflowElement"/>s with lazy loading on access.
    /// </summary>
    interface IWorkflowElementCollection : ICollection
    {
        /// <summary>
        /// Gets the owner of the collection.
        /// </summary>
        WorkflowElement Owner { get; }

        /// <summary>
        /// Gets the workflow item at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        WorkflowElement this[int index] { get; }

        /// <summary>
        /// Gets a boolean value indicating whether or not the collection has been loaded.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Gets the qualified name of the collection, used for persisting the collection's data.
        /// </summary>
        string QualifiedName { get; }

        /// <summary>
        /// Creates an inner collection of the generic collection type.
        /// </summary>
        /// <returns>An IEnumerable representing the inner collection.</returns>
        IEnumerable CreateInnerCollection();

        /// <summary>
        /// The owner is set after construction, so a collection can exist before it has an owner.
        /// </summary>
        void SetOwner(WorkflowElement owner);

        /// <summary>
        /// Load the collection items.
        /// </summary>
        void Load();

        /// <summary>
        /// Loads the collection items given by the specified <see cref="IEnumerable"/> object.
        /// </summary>
        /// <param name="items">The list of items to load in the collection.</param>
        void Load(IEnumerable items);

        /// <summary>
        /// Determines whether or not an item is contained in the collection.
        /// </summary>
        /// <param name="item">The item to be tested.</param>
        /// <returns>True if the item is found in the collection else, false.</returns>
        bool Contains(WorkflowElement item);

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">Item to add.</param>
        void Add(WorkflowElement item);

        /// <summary>
        /// Removes the collection's items.
        /// </summary>
        void Clear();
        
        /// <summary>
		/// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="item">The item to be removed.</param>
        /// <returns>True if the item is removed successfully else, false.</returns>
        bool Remove(WorkflowElement item);

        /// <summary>
        /// Replaces the first occurrence of a specific object in the collection with another
        /// </summary>
        /// <param name="oldItem">The object to replace.</param>
        /// <param name="newItem">The object replacing <paramref name="oldItem"/>.</param>
        /// <returns>True if the item is replaced successfully else, false.</returns>
        bool Replace(WorkflowElement oldItem, WorkflowElement newItem);

        /// <summary>
        /// Gets the zero-based index of the first occurrence of the specified item in the collection.
        /// </summary>
        /// <param name="item">The item to locate the index of.</param>
        /// <returns>The zero-based index of the first occurrence of <paramref name="item"/> if it is found else, -1.</returns>
        int GetIndexByItem(WorkflowElement item);
    }
}
