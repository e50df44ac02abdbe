/*
 * Flattens the localizable property values of a workflow element tree into a Hashtable that maps
 * resource keys to strings. Populate loads the owner and then walks three things: its own
 * properties, the properties of its extensions, and every property whose value is a
 * WorkflowElement or an element collection, recursing into each child. Each child's LocalId is
 * added to the key prefix with the resource key separator. So a Title property on child "b" under
 * child "a" gets the key "a_b_Title", while the owner's own properties use bare names. A child
 * whose type carries LocalizationProviderAttribute is skipped together with its whole subtree.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    internal sealed class WorkflowElementLocalizationMap
    {
        #region Constructors

        internal WorkflowElementLocalizationMap()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Both arguments must be non-null. The owner is loaded before its property bag is read,
        /// and it starts the walk as both the root and the current element, with an empty prefix.
        /// </summary>
        internal void Populate(WorkflowElement owner, Hashtable data)
        {
            Guard.ArgumentNotNull("owner", owner);
            Guard.ArgumentNotNull("data", data);

            WfUtil.LoadWorkflowElement(owner);
            Populate(owner, owner, String.Empty, data);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// root stays fixed through the recursion so that PopulateContinue can tell the starting
        /// element apart from its descendants.
        /// </summary>
        private static void Populate(WorkflowElement root, WorkflowElement owner, string prefix, Hashtable data)
        {
            // Process own properties.
            PopulateMap(owner, owner, prefix, data);

            // Process extension properties.
            if (owner is IExtensibleWorkflowElement)
            {
                // Extension properties are written under the same prefix as the owner's own
                // properties, so a property name shared with the owner overwrites the earlier
                // entry.
                foreach (IWorkflowElementExtension extension in ((IExtensibleWorkflowElement)owner).Extensions)
                {
                    PopulateMap(owner, extension, prefix, data);
                }
            }

            // Process all properties that hold a WorkflowElement or a collection of them.
            foreach (string propName in owner.PropertyBag.PropertyGetters)
            {
                object propValue = owner.PropertyBag.Get(propName);
                if (propValue != null)
                {
                    // The runtime type of the value decides whether to recurse, not the declared
                    // property type; null values were filtered out just above.
                    Type propType = propValue.GetType();
                    if (typeof(WorkflowElement).IsAssignableFrom(propType))
                    {
                        PopulateContinue(root, (WorkflowElement)propValue, prefix, data);
                    }
                    else if (typeof(IWorkflowElementCollection).IsAssignableFrom(propType))
                    {
                        foreach (WorkflowElement element in (IWorkflowElementCollection)propValue)
                        {
                            PopulateContinue(root, element, prefix, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects readable public instance properties declared on the type and on each base class
        /// that carry LocalizableMemberAttribute directly (inherit is false). The value is read
        /// from the owner's property bag under WorkflowElementMemberAttribute.PersistedName when
        /// that is set, otherwise under the CLR name. The resource key always uses the CLR name.
        /// </summary>
        private static void PopulateMap(WorkflowElement owner, object objectToPopulate, string prefix, Hashtable data)
        {
            // Get localized properties.
            foreach (PropertyInfo property in
                objectToPopulate.GetType().GetSelfAndBaseClasses().SelectMany(t =>
                    t.GetProperties(
                        BindingFlags.Instance |
                        BindingFlags.Public |
                        BindingFlags.DeclaredOnly)).Where(pi =>
                            pi.CanRead && Attribute.IsDefined(pi, typeof(LocalizableMemberAttribute), false)))
            {
                string propName = property.Name;
                WorkflowElementMemberAttribute memberAttr = property.GetAttribute<WorkflowElementMemberAttribute>();
                string propertyName = (memberAttr != null && !string.IsNullOrEmpty(memberAttr.PersistedName)) ? memberAttr.PersistedName : propName;
                object propValue = owner.PropertyBag.Get(propertyName);

                // Store localized property.
                string key = prefix.Length == 0 ? propName :
                    prefix + WorkflowElementLocalizer.ResourceKeySeparator + propName;
                // Indexer assignment, so a duplicate key replaces the earlier value instead of
                // throwing. A null value is stored as an empty string; any other value is stored
                // via ToString.
                data[key] = propValue == null ? string.Empty : propValue.ToString();
            }
        }

        /// <summary>
        /// The attribute check uses inherit true, so a child whose base class declares
        /// LocalizationProviderAttribute is also skipped.
        /// </summary>
        private static void PopulateContinue(WorkflowElement root, WorkflowElement owner, string prefix, Hashtable data)
        {
            if (!Attribute.IsDefined(owner.GetType(), typeof(LocalizationProviderAttribute), true))
            {
                // The root contributes no path segment, so its own properties keep the bare
                // prefix.
                if (root != owner)
                {
                    prefix = prefix.Length == 0 ? owner.LocalId :
                        prefix + WorkflowElementLocalizer.ResourceKeySeparator + owner.LocalId;
                }
                Populate(root, owner, prefix, data);
            }
        }

        #endregion
    }
}
