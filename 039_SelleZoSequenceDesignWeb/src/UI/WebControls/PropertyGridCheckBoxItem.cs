/*
 * Shows one property of a property grid as a check box. The read-only creation override disables
 * the box. The edit override subscribes to CheckedChanged and registers the box for asynchronous
 * postback. BindProperty pushes the current property value into the box, OnCheckedChanged writes
 * the new state back, and OnPreRender turns on AutoPostBack so each click posts back at once.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Drawing.Design;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGridCheckBoxItem : PropertyGridItem
    {
        /// <summary>
        /// Holds the box built by whichever creation override ran; it stays null until then, which
        /// is why BindProperty and OnPreRender check it first.
        /// </summary>
        CheckBox checkBox;

        public PropertyGridCheckBoxItem(ITypeDescriptorContext context)
            : base(context)
        {
        }

        protected CheckBox CheckBox
        {
            get
            {
                EnsureChildControls();
                return checkBox;
            }
        }

        protected override void CreateReadOnlyControl(Control container)
        {
            checkBox = CreateCheckBoxControl();
            container.Controls.Add(checkBox);
            checkBox.Enabled = false;
        }

        protected override void CreateEditControl(Control container)
        {
            checkBox = CreateCheckBoxControl();
            container.Controls.Add(checkBox);
            checkBox.CheckedChanged += new EventHandler(OnCheckedChanged);
            RegisterAsyncPostBackControl(checkBox);
        }

        protected virtual CheckBox CreateCheckBoxControl()
        {
            CheckBox newCheckBox = new CheckBox();
            string propertyName = PropertyDescriptor.Name;
            // The ID is a fixed prefix plus the property name, e.g. a property named Visible gives
            // "pdcVisible".
            newCheckBox.ID = "pdc" + propertyName;
            newCheckBox.Width = Unit.Pixel(21);

            return newCheckBox;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (checkBox != null)
                checkBox.AutoPostBack = true;
        }

        protected override void BindProperty()
        {
            if (checkBox != null)
            {
                object value = GetValue();

                if (value is bool)
                {
                    checkBox.Checked = (bool)value;
                }

                // When the converter can produce a bool, its result replaces whatever the direct
                // cast above assigned.
                if (Converter.CanConvertTo(typeof(bool)))
                {
                    checkBox.Checked = (bool)Converter.ConvertTo(value, typeof(bool));
                }

            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // The state is passed as text, "True" or "False", which is what bool.ToString yields.
            SetValue(checkBox.Checked.ToString());
        }
    }
}
