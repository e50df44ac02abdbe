/*
 * Edits a property through a single TextBox added to the item's container. Binding writes the
 * property's value text into the box, masked with asterisks when the property carries
 * PasswordPropertyText(true). Before rendering, the box is switched to password or multi-line mode
 * and set to post back automatically. When posted text differs, TextChanged hands it to SetValue.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGridTextBoxItem : PropertyGridItem
    {
        private TextBox textbox;
        
        public PropertyGridTextBoxItem(ITypeDescriptorContext context)
            : base(context)
        { 
        }

        /// <summary>
        /// True only when a PasswordPropertyText attribute is present and its Password flag is set;
        /// a missing attribute means plain text.
        /// </summary>
        protected bool ShouldRenderPassword
        {
            get
            {
                PasswordPropertyTextAttribute attribute = PropertyDescriptor.Attributes.OfType<PasswordPropertyTextAttribute>().FirstOrDefault();
                return attribute != null && attribute.Password;
            }
        }
        
        /// <summary>
        /// Always false here; a derived item can override it to get a multi-line box, but password
        /// mode wins when both apply.
        /// </summary>
        public virtual bool MultiLine
        {
            get
            {
                return false;
            }
        }

        protected TextBox TextBox
        {
            get
            {
                this.EnsureChildControls();
                return textbox;
            }
        }

        protected override void CreateEditControl(Control container)
        {
            string propertyName = PropertyDescriptor.Name;
            textbox = new TextBox();
            container.Controls.Add(textbox);
            textbox.ID = "ptb" + propertyName;
            // The handler is attached each time the control is created, so on a postback
            // TextChanged fires and the new text reaches SetValue.
            textbox.TextChanged += this.OnTextChanged;
            RegisterAsyncPostBackControl(textbox);
        }
        
        protected override string GetValueText()
        {
            string text = base.GetValueText();
            if (!String.IsNullOrEmpty(text) && ShouldRenderPassword)
            {
                // Keeps only the length: a value "secret" becomes "******", six asterisks.
                text = new String('*', text.Length);
            }
            return text;
        }
        
        protected override void BindProperty()
        {
            if (textbox != null)
            {
                textbox.Text = GetValueText();
            }
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            if (textbox != null)
            {
                if (ShouldRenderPassword)
                {
                    textbox.TextMode = TextBoxMode.Password;
                }
                else if (MultiLine)
                {
                    textbox.TextMode = TextBoxMode.MultiLine;
                }

                // AutoPostBack makes each edit post back at once, so the value is applied without
                // a separate submit button.
                textbox.AutoPostBack = true;
                textbox.CssClass = "pgTextBoxItem";
            }
            base.OnPreRender(e);
        }
        
        protected virtual void OnTextChanged(Object sender, EventArgs e)
        {
            SetValue(textbox.Text);
        }
    }
}
