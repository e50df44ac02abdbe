/*
 * Validates workflow elements within a shared ValidationContext. Before validation the element is
 * loaded, a source name is pushed onto the context's source stack, and workflows and activities
 * also push an expression parse context. After validation these are popped under the same
 * conditions, keeping both stacks balanced across nested elements. Members are validated only when
 * present in the element's property bag or when they carry validation rules. Extensions of
 * extensible elements are validated under their own display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Base type of all workflow element validators.
    /// </summary>
    /// <remarks>
    /// The type inherits from <see cref="Validator" />, causing that all overriden
    /// virtual (<c>Overridable" in VB</c>) methods are called during validation. The class
    /// takes full advantage of that fact to provide complex extension validation.
    /// </remarks>
    public class WorkflowElementValidator : Validator
    {
        #region CTR

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElementValidator"/> class.
        /// </summary>
        /// <param name="instance">The instance.</param>
        protected internal WorkflowElementValidator(WorkflowElement instance)
            : base(instance)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The constructor only accepts a WorkflowElement, so this cast of the base instance holds.
        /// </summary>
        private WorkflowElement Instance
        {
            get { return (WorkflowElement) base.Instance; }
        }
        #endregion

        protected override void ValidateInstance(ValidationContext context)
        {
            // Base validation of the element itself runs before its extensions are visited.
            base.ValidateInstance(context);

            var extensibleWorkflowElement = Instance as IExtensibleWorkflowElement;
            if (extensibleWorkflowElement != null)
            {
                //validate extension elements
                foreach (var extension in extensibleWorkflowElement.Extensions)
                {
                    var extensionMetadata = WorkflowExtensionManager.GetExtensionMetadata(extension);
                    // The extension's display name is pushed so its errors are attributed to it.
                    // It is popped only after both its own validator and the recursive member pass
                    // have run.
                    context.Sources.Push(extensionMetadata.DisplayName);
                    Validator.GetValidator(extension, context.Provider).Validate(context);
                    base.ValidateRecursive(extension, context);
                    context.Sources.Pop();
                }
            }
        }
        

        /// <summary>
        /// A member is validated only if the base allows it and either the property bag holds it or
        /// it has a validation rule attribute. The bag lookup tries the member name first, then the
        /// persisted name from WorkflowElementMemberAttribute. Example: member Title persisted as
        /// T, with only T in the bag, is still validated.
        /// </summary>
        protected override bool CanValidateMember(string name, IEnumerable<Attribute> attributes, object value, ValidationContext context)
        {
            var canValidateMember = base.CanValidateMember(name, attributes, value, context);
            if (!canValidateMember)
                return false;

            var isValid = Instance.PropertyBag.ContainsGet(name);
            if (!isValid)
            {
                var attr = attributes.OfType<WorkflowElementMemberAttribute>().FirstOrDefault();
                if (attr != null)
                {
                    string key = attr.PersistedName;
                    isValid = Instance.PropertyBag.ContainsGet(key);
                }
                
            }

            return isValid || attributes.OfType<IValidationRule>().Any();
        }

        protected override void PreProcessValidation(ValidationContext context)
        {
            // The element is loaded before any source is pushed or any member is inspected.
            WfUtil.LoadWorkflowElement(Instance);

            //push source
            var named = Instance as INamedWorkflowElement;
            if (named != null)
            {
                context.Sources.Push(named.Name);
            }
            else
            {
                // An unnamed element pushes a source only when its type carries a
                // ValidationSourceAttribute. An empty SourceName falls back to the type name;
                // without the attribute nothing is pushed.
                var source = AttributeUtil.GetAttribute<ValidationSourceAttribute>(Instance.GetType(), true);
                if (source != null)
                {
                    var name = source.SourceName;
                    if (string.IsNullOrEmpty(name))
                        name = Instance.GetType().Name;

                    context.Sources.Push(name);
                }
            }

            // push expresssion context
            if (Instance is Workflow || Instance is Activity)
            {
                // Built with the workflow engine service and popped again in
                // PostProcessValidation.
                context.ExpressionContextStack.Push(ExpressionParseContext.Create(Instance, context.Provider.GetService(typeof(IWorkflowEngine))));
            }
        }

        protected override void PostProcessValidation(ValidationContext context )
        {
            // pop expresssion context
            if (Instance is Workflow || Instance is Activity)
            {
                if (context.ExpressionContextStack.Count > 0)
                    context.ExpressionContextStack.Pop();
            }

            //pop source
            if (context.Sources.Count > 0)
            {
                // Mirrors the push condition: only named elements or attributed types pushed a
                // source. Popping for any other element would remove the parent's source.
                var source = AttributeUtil.GetAttribute<ValidationSourceAttribute>(Instance.GetType(), true);
                if (Instance is INamedWorkflowElement || source != null)
                {
                    context.Sources.Pop();
                }
            }
        }
    }
}
