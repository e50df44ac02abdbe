/*
 * Abstract base for form field validation rules. A subclass supplies Validate, which reports
 * whether an input passes. Id, Name, RuleType and Message are kept in the element's named property
 * store through Get and Set.
 */
using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    public abstract class FormFieldValidationRule : WorkflowElement, IFormFieldValidationRule
    {
        public abstract bool Validate(object input);

        public Guid Id
        {
            get { return Get<Guid>("Id"); }
            set { Set("Id", value); }
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        public FormFieldValidationRuleType RuleType
        {
            get { return Get<FormFieldValidationRuleType>("RuleType"); }
            set { Set("RuleType", value); }
        }

        public virtual string Message
        {
            get { return Get<string>("Message"); }
            set { Set("Message", value); }
        }

        protected FormFieldValidationRule()
            : base()
        {
        }
    }
}
