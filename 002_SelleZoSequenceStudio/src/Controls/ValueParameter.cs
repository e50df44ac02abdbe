/*
 * Data source parameter whose value is set by code instead of read from the request or a control.
 * Evaluate returns whatever Value holds and ignores the context and control it is given. The value
 * is stored in the parameter's view state, so it takes part in the parameter's state saving.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.ComponentModel;
using System.Security.Permissions;

namespace SelleZo.Sequence.Studio.Controls
{
    [DefaultProperty("QueryStringField")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ValueParameter : Parameter
    {
        public ValueParameter()
            : base()
        {
        }

        protected ValueParameter(ValueParameter original)
            : base(original)
        {
            // Copies Value, which the base copy constructor doesn't handle, so Clone yields an
            // equal parameter.
            Value = original.Value;
        }

        public ValueParameter(string name, object value)
            : base(name)
        {
            Value = value;
        }
        
        public ValueParameter(string name, System.Data.DbType dbType, object value)
            : base(name, dbType)
        {
            Value = value;
        }

        public ValueParameter(string name, System.TypeCode type, object value)
            : base(name, type)
        {
            Value = value;
        }

        [DefaultValue("")]
        [Category("Parameter")]
        [Description("QueryStringParameter_QueryStringField")]
        public object Value
        {
            get { return ViewState["Value"]; }
            set
            {
                // The != compares object references, so a newly boxed equal value, such as a
                // second boxed 5, still counts as a change. Only the same instance, or null
                // replacing null, skips the write.
                if (Value != value)
                {
                    ViewState["Value"] = value;
                    // Notifies the parameter's owner of the change so bound data sources can
                    // refresh.
                    OnParameterChanged();
                }
            }
        }

        protected override Parameter Clone()
        {
            return new ValueParameter(this);
        }

        protected override object Evaluate(HttpContext context, Control control)
        {
            return Value;
        }
    }
}
