using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Helpers over the workflow element tree.
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// Type id of the solution class built when no other is registered.
        /// </summary>
        internal static readonly Guid DefaultSolutionTypeId = new Guid("{5B0A4E2C-6D1F-4C8B-9E57-0C2D3B7A9F10}");

        /// <summary>
        /// Id of the one global definition: the global workflow variables.
        /// </summary>
        internal static readonly Guid GlobalWorkflowVariablesTypeId = new Guid("{8E3C1F6A-2B47-4D95-A0C8-7F1E5D2B6C34}");

        /// <summary>
        /// The workflow the element belongs to: the element itself or its nearest workflow parent.
        /// </summary>
        internal static Workflow GetWorkflow(WorkflowElement element)
        {
            while (element != null && !(element is Workflow))
            {
                element = element.Parent;
            }
            return (Workflow)element;
        }

        /// <summary>
        /// Loads every collection of the element, down the whole tree.
        /// </summary>
        internal static void LoadWorkflowElement(WorkflowElement element)
        {
            foreach (WorkflowElement child in element.EnumerateChildWorkflowElements(true))
            {
                LoadWorkflowElement(child);
            }
        }

        internal static IEnumerable<WorkflowElement> EnumerateChildWorkflowElements(WorkflowElement element, bool load, bool recursive)
        {
            foreach (WorkflowElement child in element.EnumerateChildWorkflowElements(load))
            {
                yield return child;

                if (recursive)
                {
                    foreach (WorkflowElement descendant in EnumerateChildWorkflowElements(child, load, recursive))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the element of the given type and id under the roots, or null.
        /// </summary>
        internal static WorkflowElement SearchWorkflowElement(IEnumerable<WorkflowElement> roots, Type type, Guid id, bool load)
        {
            foreach (WorkflowElement root in roots)
            {
                foreach (WorkflowElement element in new[] { root }.Concat(EnumerateChildWorkflowElements(root, load, true)))
                {
                    Guid elementId;
                    if (type.IsInstanceOfType(element) && element.PropertyBag.TryGet("Id", out elementId) && elementId == id)
                    {
                        return element;
                    }
                }
            }
            return null;
        }

        internal static Guid GetFormFieldTypeId(FormField field)
        {
            FormFieldMetadataAttribute metadata = (FormFieldMetadataAttribute)Attribute.GetCustomAttribute(field.GetType(), typeof(FormFieldMetadataAttribute), true);
            return metadata == null ? Guid.Empty : new Guid(metadata.Guid);
        }

        /// <summary>
        /// The field type's name prefix followed by the first number no field of the form uses.
        /// </summary>
        internal static string GetNewFieldName(IWorkflowEngine engine, Form form, FormField field)
        {
            FormFieldMetadataAttribute metadata = (FormFieldMetadataAttribute)Attribute.GetCustomAttribute(field.GetType(), typeof(FormFieldMetadataAttribute), true);
            string prefix = metadata == null || string.IsNullOrEmpty(metadata.DefaultNamePrefix) ? field.GetType().Name : metadata.DefaultNamePrefix;

            var names = new HashSet<string>(form.Fields.Where(f => f != field).Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
            int number = 1;
            while (names.Contains(prefix + number))
            {
                number++;
            }
            return prefix + number;
        }
    }
}
