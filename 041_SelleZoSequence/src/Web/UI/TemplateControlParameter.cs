/*
 * A data source parameter whose value comes from the TemplateControl of the control that evaluates
 * it. Evaluate resolves PropertyName in stages. A plain name is tried as a component property,
 * then as a case-insensitive user control attribute. Anything else, including names containing
 * '.', '[' or '(', goes to DataBinder.Eval. PropertyName is kept in view state, and changing it
 * calls OnParameterChanged.
 */
namespace SelleZo.Sequence.Web.UI
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Extensions.Utility;

    public sealed class TemplateControlParameter : Parameter
    {
        #region Fields
        /// <summary>
        /// Any of these characters marks PropertyName as a binding expression, such as "Item.Name"
        /// or "Items[0]", and skips the direct lookups.
        /// </summary>
        private static readonly char[] expressionChars = new char[] { '.', '[', '(' };
        #endregion

        #region Constructors
        public TemplateControlParameter()
        {
        }

        public TemplateControlParameter(string name, string propertyName)
            : base(name)
        {
            this.PropertyName = propertyName;
        }

        public TemplateControlParameter(string name, DbType dbType, string propertyName)
            : base(name, dbType)
        {
            this.PropertyName = propertyName;
        }

        public TemplateControlParameter(string name, TypeCode type, string propertyName)
            : base(name, type)
        {
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Copy constructor used by Clone, so that a clone keeps PropertyName.
        /// </summary>
        private TemplateControlParameter(TemplateControlParameter original)
            : base(original)
        {
            this.PropertyName = original.PropertyName;
        }
        #endregion

        #region Properties
        [DefaultValue("")]
        public string PropertyName
        {
            get
            {
                if (ViewState["PropertyName"] == null)
                {
                    return string.Empty;
                }
                else
                {
                    return ViewState.Get<string>("PropertyName");
                }
            }
            set
            {
                // The comparison uses the getter, which turns null into an empty string. Setting
                // "" on an unset parameter does nothing, but setting null when the value is ""
                // stores null and raises the change event.
                if (PropertyName != value)
                {
                    ViewState.Set<string>("PropertyName", value);
                    OnParameterChanged();
                }
            }
        }
        #endregion
        #region Methods
        protected override Parameter Clone()
        {
            return new TemplateControlParameter(this);
        }

        protected override object Evaluate(HttpContext context, Control control)
        {
            if (control == null)
            {
                // A missing control or template control gives null rather than an error.
                return null;
            }

            // get the value of the specified property of the specified WebUserControl
            var templateControl = control.TemplateControl;
            if(templateControl == null)
            {
                return null;
            }

            var propName = this.PropertyName;
            if (string.IsNullOrEmpty(propName))
            {
                // An empty PropertyName is rejected here, at evaluation time, not when it is set.
                throw SelleZo.Sequence.Utility.ThrowUtilEx.WebTemplateControlParameterPropertyNameCanNotBeEmpty(this.Name);
            }

            if (propName.IndexOfAny(expressionChars) < 0)
            {
                // The true argument makes the property lookup ignore case.
                PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(templateControl).Find(propName, true);
                if (propertyDescriptor != null)
                {
                    return propertyDescriptor.GetValue(templateControl);
                }
                else
                {
                    UserControl userControl = templateControl as UserControl;
                    if (userControl != null)
                    {
                        // Keys are matched without regard to case, but the value is read with the
                        // requested name.
                        foreach (var key in userControl.Attributes.Keys)
                        {
                            if (key is string)
                            {
                                if (string.Compare((string)key, propName, true) == 0)
                                {
                                    return userControl.Attributes[propName];
                                }
                            }
                        }
                    }
                }
            }

            // Reached for expression paths and for plain names that match neither a property nor
            // an attribute; DataBinder.Eval throws when the name can't be resolved.
            return DataBinder.Eval(templateControl, propName);
        }
        #endregion
    }
}
