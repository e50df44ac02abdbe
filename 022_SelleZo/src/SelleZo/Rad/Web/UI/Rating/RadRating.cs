using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A rating of 0 to ItemCount items, entered on a range input in whole items; the posted value
    /// is read back in the invariant culture. Text that is no number leaves the rating at 0, and a
    /// number beyond the items is held to them.
    /// </summary>
    [EmbeddedSkin("Rating")]
    public class RadRating : RadInputControl
    {
        [DefaultValue(typeof(decimal), "0")]
        public virtual decimal Value
        {
            get { return GetViewStateValue("Value", 0m); }
            set { ViewState["Value"] = Math.Max(0m, Math.Min(value, ItemCount)); }
        }

        /// <summary>The number of items; 5 unless set.</summary>
        [DefaultValue(5)]
        public virtual int ItemCount
        {
            get { return GetViewStateValue("ItemCount", 5); }
            set { ViewState["ItemCount"] = value; }
        }

        /// <summary>
        /// The rating as data binding reads and writes it; null and DBNull reset it to 0.
        /// </summary>
        [Bindable(true, BindingDirection.TwoWay)]
        public virtual object DbValue
        {
            get { return Value; }
            set { Value = value == null || Convert.IsDBNull(value) ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        public override string Text
        {
            get { return Value.ToString(CultureInfo.InvariantCulture); }
            set
            {
                decimal number;
                Value = !string.IsNullOrEmpty(value) && decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number : 0m;
            }
        }

        protected override void RenderInput(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "range");
            writer.AddAttribute("min", "0");
            writer.AddAttribute("max", ItemCount.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute("step", "1");
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, GetEditValue());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
