/*
 * Validates form templates by wrapping each instance in a validator that adds a duplicate-name
 * check for its views and passes every other property to the base validator. Views are grouped by
 * lowercased name, so names that differ only in case collide.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Forms.ComponentModel
{
    internal class FormTemplateValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // The cast throws if the instance is not a FormTemplate.
            return new FormTemplateValidator((FormTemplate)instance);
        }

        private class FormTemplateValidator : WorkflowElementValidator
        {
            internal FormTemplateValidator
            (FormTemplate instance)
                : base(instance)
            {
            }

            private FormTemplate Instance
            {
                get { return (FormTemplate)base.Instance; }
            }

            protected override void Validate
            (string name, IEnumerable<IValidationRule> rules, object value, ValidationContext context)
            {
                if (name == "Views")
                {
                    // For example, views named Main, main and Edit give a group keyed main with
                    // two members, which adds one error reading "The name main is used for 2
                    // views".
                    foreach (var duplicates in this.Instance.Views.GroupBy(v => v.Name.ToLower()))
                    {
                        if (duplicates.Count() > 1)
                        {
                            context.Errors.Add(new ValidationError(
                                string.Format("The name {0} is used for {1} views", duplicates.Key, duplicates.Count()),
                                ValidationErrorLevel.Error, null, context.SourceFullPath, this));
                        }
                    }

                    // Nested views are validated only when the options are recursive; base
                    // validation is skipped for the Views property in either case.
                    if (context.Options.IsRecursive)
                        ValidateRecursive(value, context);
                }
                else
                {
                    base.Validate(name, rules, value, context);
                }
            }
        }
    }
}
