/*
 * Merges a source workflow element tree into the root element of a WorkflowEditContext. For each
 * pair of elements, the target's property bag is made to match the source. Properties missing from
 * the source are removed, plain values are copied with the target recorded as modified, and
 * element collections are reconciled item by item, recursing into items found on both sides.
 * Elements whose Id is in the ignore dictionary are skipped, and properties listed in the options'
 * IgnoreProperties for the source type are left alone. Both public overloads end by calling
 * FixUpParentChildRelationship on the root, because merged source items are placed into target
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    internal sealed class WorkflowElementModifier
    {
        #region Constructors

        internal WorkflowElementModifier()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Merges with no ignored elements and with default options.
        /// </summary>
        internal void ApplyChanges(WorkflowEditContext ctx, WorkflowElement source)
        {
            ApplyChangesRecursive(ctx, source, ctx.RootWorkflowElement);
            // Make sure Parent and Children relationship are properly fixed up.
            ctx.RootWorkflowElement.FixUpParentChildRelationship();
        }

        /// <summary>
        /// Only the keys of the ignore dictionary matter (element Ids). If the source's own Id is
        /// among them, nothing changes and no fix-up runs.
        /// </summary>
        internal void ApplyChanges(
            WorkflowEditContext ctx,
            WorkflowElement source,
            IDictionary<Guid, bool> ignoreElelments,
            ApplyChangesOptions options)
        {
            // Don't update element if it is deleted
            if (source.PropertyBag.ContainsGet("Id") &&
                ignoreElelments.ContainsKey(source.PropertyBag.Get<Guid>("Id")))
            {
                return;
            }

            ApplyChangesRecursive(ctx, source, ctx.RootWorkflowElement, ignoreElelments, options);
            // Make sure Parent and Children relationship are properly fixed up.
            ctx.RootWorkflowElement.FixUpParentChildRelationship();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Supplies an empty ignore dictionary and fresh ApplyChangesOptions, merging into the
        /// context's root element.
        /// </summary>
        private void ApplyChangesRecursive(WorkflowEditContext ctx, WorkflowElement source, WorkflowElement target)
        {
            ApplyChangesRecursive(ctx, source, ctx.RootWorkflowElement,
                new Dictionary<Guid, bool>(), new ApplyChangesOptions());
            
        }

        /// <summary>
        /// The target is loaded first so its property bag is complete before being compared with
        /// the source. source and target are expected to be corresponding elements.
        /// </summary>
        private void ApplyChangesRecursive(
            WorkflowEditContext ctx,
            WorkflowElement source,
            WorkflowElement target,
            IDictionary<Guid, bool> ignoreElelments,
            ApplyChangesOptions options)
        {
            // Make sure target is loaded
            WfUtil.LoadWorkflowElement(target);

            // Remove missing properties.
            foreach (string key in target.PropertyBag.PropertyGetters.ToArray())
            {
                // The getter names were copied with ToArray so that removing keys from the same
                // bag during this loop does not disturb the enumeration.
                if (!source.PropertyBag.ContainsGet(key))
                {
                    target.PropertyBag.Remove(key);
                }
            }

            foreach (string key in source.PropertyBag.PropertyGetters)
            {
                // A property is skipped only when an IgnoreProperties entry matches both the exact
                // runtime type of the source (not a base type) and the property name.
                if (options.IgnoreProperties.FirstOrDefault(option =>
                        option.OwnerType == source.GetType() &&
                        option.PropertyName == key) == null)
                {

                    object sourceValue = source.PropertyBag.Get(key);
                    Object targetValue = target.PropertyBag.Get(key);
                    
                    // Values that are none of the three persisted kinds are set on the target as
                    // they are. An IPersistedPropertyBag or IPersistedWorkflowElement value
                    // matches neither branch, so the target keeps what it had.
                    if (!(sourceValue is IPersistedPropertyBag) &&
                        !(sourceValue is IPersistedWorkflowElement) &&
                        !(sourceValue is IPersistedWorkflowElementCollection))
                    {
                        target.PropertyBag.Set(key, sourceValue);
                        // Called for every copied property, whether or not the value actually
                        // differs.
                        ctx.Changes.AddToModified(target);
                    }
                    else if (sourceValue is IPersistedWorkflowElementCollection) // Collection
                    {
                        if (targetValue == null)
                        {
                            // When the target has no collection yet, the source collection object
                            // itself is set on the target.
                            target.PropertyBag.Set(key, sourceValue);
                        }
                        else
                        {
                            IPersistedWorkflowElementCollection tempTargetCollection =
                                (IPersistedWorkflowElementCollection)targetValue;

                            IPersistedWorkflowElementCollection tempSourceColleciton =
                                (IPersistedWorkflowElementCollection)sourceValue;

                            // 1. Loop over existing target collection and collect items missing from the source.
                            List<WorkflowElement> missingElements = new List<WorkflowElement>();
                            // Missing items are collected first and removed afterwards, so the
                            // target collection is not modified while it is being enumerated.
                            // Membership is decided by the source collection's Contains.
                            foreach (WorkflowElement targetItem in tempTargetCollection)
                            {
                                if (!tempSourceColleciton.Contains(targetItem))
                                {
                                    missingElements.Add(targetItem);
                                }
                            }
                            // Remove missing elements.
                            foreach (WorkflowElement missingElement in missingElements)
                            {
                                tempTargetCollection.Remove(missingElement);
                            }

                            foreach (WorkflowElement sourceItem in tempSourceColleciton)
                            {
                                // Only insert elements that are not deleted.
                                Guid sourceItemId = sourceItem.PropertyBag.Get<Guid>("Id");
                                // Items whose Id is in the ignore dictionary are neither added nor
                                // merged.
                                if (!ignoreElelments.ContainsKey(sourceItemId))
                                {
                                    // If Find equal, then cascade Apply.
                                    int targetItemIndex = tempTargetCollection.GetIndexByItem(sourceItem);

                                    // -1 means no matching target item, so the source item is
                                    // added as is and its parent link is repaired by the final
                                    // fix-up. Otherwise the matching pair is merged recursively.
                                    if (targetItemIndex == -1)
                                    {
                                        // Otherwise Add Item.
                                        tempTargetCollection.Add(sourceItem);
                                    }
                                    else
                                    {
                                        ApplyChangesRecursive(
                                            ctx,
                                            sourceItem,
                                            tempTargetCollection[targetItemIndex],
                                            ignoreElelments,
                                            options);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
