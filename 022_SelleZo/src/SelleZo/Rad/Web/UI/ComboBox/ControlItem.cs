using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// An item of a list control: the text it shows and the value it stands for.
    /// </summary>
    public abstract class ControlItem : Control
    {
        private string text;
        private string value;

        [DefaultValue("")]
        public virtual string Text
        {
            get { return text ?? string.Empty; }
            set { text = value; }
        }

        /// <summary>The control or item whose Items hold this item; null while it is in none.</summary>
        [Browsable(false)]
        public IControlItemContainer ItemContainer { get; internal set; }

        /// <summary>The value as set; empty when none was set.</summary>
        [DefaultValue("")]
        public virtual string Value
        {
            get { return value ?? string.Empty; }
            set { this.value = value; }
        }

        /// <summary>The record the item was bound to; set during data binding only.</summary>
        [Browsable(false)]
        public object DataItem { get; set; }
    }
}
