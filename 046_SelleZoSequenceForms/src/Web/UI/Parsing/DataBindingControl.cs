using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Web.UI.Parsing
{
    /// <summary>
    /// A databound attribute of a form template ("Text='&lt;%# {Name} %&gt;'"): when the target
    /// control is data bound, the expression is evaluated and its value set to the target's
    /// property of that name, or, when it has none, to its HTML attribute.
    /// </summary>
    [ToolboxItem(false)]
    public class DataBindingControl : CodeControl
    {
        private string targetId;
        private string attributeName;

        public DataBindingControl()
        {
        }

        public string TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        public string AttributeName
        {
            get { return attributeName; }
            set { attributeName = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Control target = FindControlInternal(targetId);
            target.DataBinding += OnTargetDataBinding;
        }

        private void OnTargetDataBinding(object sender, EventArgs e)
        {
            Control target = (Control)sender;
            object value = FormTemplateControl.GetFormTemplateControl(this).EvaluateDataBindingExpression(target, Code.Trim(), Line);

            PropertyInfo property = target.GetType().GetProperty(attributeName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            object newValue;

            if (property != null)
            {
                if (TypeUtil.TryConvertValue(value, property.PropertyType, CultureInfo.InvariantCulture, out newValue))
                {
                    property.SetValue(target, newValue, null);
                }
            }
            else if (target is IAttributeAccessor
                && TypeUtil.TryConvertValue(value, typeof(string), CultureInfo.InvariantCulture, out newValue))
            {
                ((IAttributeAccessor)target).SetAttribute(attributeName, (string)newValue);
            }
        }
    }
}
