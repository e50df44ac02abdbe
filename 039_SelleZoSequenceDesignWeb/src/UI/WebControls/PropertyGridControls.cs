/*
 * Value editors placed inside property grid rows. PropertyGridItem wraps its editor in a
 * per-property conditional UpdatePanel and creates either a read-only display or an edit control,
 * depending on whether the grid or the property is read-only. Values are bound in OnPreRender only
 * when binding is required. SetValue runs the write path: the row's changing check,
 * ConvertValueBack, ValidateValue, SetValueCore, then the row's changed notification.
 * PropertyGridDropDownItem fills a drop-down list from the converter's standard values and writes
 * the selection back when it changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGridDropDownItem : PropertyGridItem
    {
        private DropDownList dropdown;
        public PropertyGridDropDownItem(ITypeDescriptorContext context)
            : base(context)
        {
        }
        /// <summary>
        /// Ensures children exist so the list has been created by one of the create methods.
        /// </summary>
        protected DropDownList DropDown
        {
            get
            {
                this.EnsureChildControls();
                return dropdown;
            }
        }
        /// <summary>
        /// A disabled list still shows the current value, which a plain literal would also do but
        /// without the item text.
        /// </summary>
        protected override void CreateReadOnlyControl(Control container)
        {
            dropdown = CreateDropDownControl();
            dropdown.Enabled = false;
            container.Controls.Add(dropdown);
        }
        /// <summary>
        /// Registering with the ScriptManager makes a selection change an async postback rather
        /// than a full one.
        /// </summary>
        protected override void CreateEditControl(Control container)
        {
            dropdown = CreateDropDownControl();
            dropdown.SelectedIndexChanged += OnSelectedIndexChanged;
            container.Controls.Add(dropdown);
            RegisterAsyncPostBackControl(dropdown);
        }
        private DropDownList CreateDropDownControl()
        {
            string name = PropertyDescriptor.Name;
            var control = new DropDownList()
            {
                ID = "pdd" + name,
            };
            return control;
        }
        /// <summary>
        /// Set on both the read-only and edit lists; the read-only list is disabled, so it cannot
        /// post back.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (dropdown != null)
            {
                dropdown.AutoPostBack = true;
                dropdown.CssClass = "pgDropDownItem";
            }
        }
        /// <summary>
        /// Items are filled first, then the current value is turned into an item value: via the
        /// ListItem conversion when supported, else as an invariant string. Any failure leaves it
        /// null. If no item matches, a placeholder is inserted at the top and selected: value "Red"
        /// gives text "?Red?", while a null or empty value gives empty text.
        /// </summary>
        protected override void BindProperty()
        {
            if (dropdown != null)
            {
                BindDropDownControl();
                string value = null;
                try
                {
                    object item = GetValue();
                    if (Converter.CanConvertTo(TypeDescriptorContext, typeof(ListItem)))
                    {
                        ListItem listItemValue = (ListItem)Converter.ConvertTo(TypeDescriptorContext, null, item, typeof(ListItem));
                        if (listItemValue != null)
                        {
                            value = listItemValue.Value;
                        }
                    }
                    else
                    {
                        value = Converter.ConvertToInvariantString(TypeDescriptorContext, item);
                    }
                }
                catch
                {
                }
                dropdown.SelectedIndex = -1;
                var selectedItem = dropdown.Items.FindByValue(value ?? string.Empty);
                if (selectedItem != null)
                {
                    selectedItem.Selected = true;
                }
                else
                {
                    var item = new ListItem(string.IsNullOrEmpty(value) ? string.Empty : "?" + value + "?", value);
                    dropdown.Items.Insert(0, item);
                    item.Selected = true;
                }
            }
        }
        /// <summary>
        /// With a ListItem-capable converter, items are replaced by converted ListItems; otherwise
        /// the invariant strings are data-bound, which replaces the items. Errors are swallowed,
        /// keeping whatever items were added. Without standard values the list is hidden.
        /// </summary>
        protected virtual void BindDropDownControl()
        {
            ICollection standardValues = GetStandardValues();
            if (standardValues != null)
            {
                try
                {
                    if (Converter.CanConvertTo(TypeDescriptorContext, typeof(ListItem)))
                    {
                        dropdown.Items.Clear();
                        foreach (var item in standardValues)
                        {
                            dropdown.Items.Add((ListItem)Converter.ConvertTo(TypeDescriptorContext, null, item, typeof(ListItem)));
                        }
                    }
                    else
                    {
                        ArrayList values = new ArrayList();
                        foreach (var item in standardValues)
                        {
                            values.Add(Converter.ConvertToInvariantString(TypeDescriptorContext, item));
                        }
                        dropdown.DataSource = values;
                        dropdown.DataBind();
                    }
                }
                catch
                {
                }
            }
            else
            {
                dropdown.Visible = false;
            }
        }
        /// <summary>
        /// SelectedValue is a string, so SetValue's conversion turns it back into the property
        /// type.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            SetValue(dropdown.SelectedValue);
        }
        /// <summary>
        /// Parses with the invariant culture to match the invariant strings BindDropDownControl put
        /// into the list. When the converter supports ListItem, or parsing fails, the base
        /// conversion is used.
        /// </summary>
        protected override object ConvertValueBack(object value)
        {
            if (value is string && !Converter.CanConvertTo(TypeDescriptorContext, typeof(ListItem)) && Converter.CanConvertFrom(typeof(string)))
            {
                try
                {
                    return Converter.ConvertFromInvariantString(TypeDescriptorContext, (string)value);
                }
                catch
                {
                }
            }
            return base.ConvertValueBack(value);
        }
    }
    public class PropertyGridItem : PlaceHolder, INamingContainer
    {
        private ITypeDescriptorContext context;
        public PropertyGridItem(ITypeDescriptorContext context)
        {
            this.context = context;
        }
        public override ControlCollection Controls
        {
            get
            {
                this.EnsureChildControls();
                return base.Controls;
            }
        }
        /// <summary>
        /// Null unless the item is a direct child of a PropertyGridRow; IsGridReadOnly and
        /// ValidateValue dereference it.
        /// </summary>
        protected PropertyGridRow Row
        {
            get
            {
                return this.Parent as PropertyGridRow;
            }
        }
        protected object Instance
        {
            get
            {
                return context.Instance;
            }
        }
        protected PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return context.PropertyDescriptor;
            }
        }
        protected TypeConverter Converter
        {
            get
            {
                return PropertyDescriptor.Converter;
            }
        }
        protected ITypeDescriptorContext TypeDescriptorContext
        {
            get
            {
                return context;
            }
        }
        protected bool IsReadOnly
        {
            get
            {
                return IsGridReadOnly || IsPropertyReadOnly;
            }
        }
        protected bool IsGridReadOnly
        {
            get
            {
                return Row.PropertyGrid.IsReadOnly;
            }
        }
        protected bool IsPropertyReadOnly
        {
            get
            {
                return PropertyDescriptor.IsReadOnly;
            }
        }
        /// <summary>
        /// When the context is the row itself its flag decides; otherwise values are bound only on
        /// the first, non-postback request.
        /// </summary>
        protected bool RequiresPropertyBinding
        {
            get
            {
                var rowitem = context as PropertyGridRow;
                if (rowitem != null)
                {
                    return rowitem.RequiresPropertyBinding;
                }
                return !Page.IsPostBack;
            }
        }
        protected override void CreateChildControls()
        {
            Control containerControl = CreateContainerControl();
            if (IsReadOnly)
            {
                CreateReadOnlyControl(containerControl);
            }
            else
            {
                CreateEditControl(containerControl);
            }
        }
        /// <summary>
        /// Each item gets its own conditional UpdatePanel, with ID "up" plus the property name. The
        /// returned content container is where the editor is added.
        /// </summary>
        protected virtual Control CreateContainerControl()
        {
            string name = PropertyDescriptor.Name;
            var container = new UpdatePanel()
            {
                ID = "up" + name,
                UpdateMode = UpdatePanelUpdateMode.Conditional
            };
            this.Controls.Add(container);
            return container.ContentTemplateContainer;
        }
        protected virtual void CreateReadOnlyControl(Control container)
        {
            // The converted value is HTML-encoded before output.
            container.Controls.Add(new LiteralControl() { Text = System.Web.HttpUtility.HtmlEncode(GetValueText()) });
        }
        protected virtual void CreateEditControl(Control container)
        {
        }
        protected virtual void BindProperty()
        {
        }
        /// <summary>
        /// Binding runs just before rendering, after postback events have changed any values.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (RequiresPropertyBinding)
            {
                BindProperty();
            }
            base.OnPreRender(e);
        }
        /// <summary>
        /// Does nothing when the page has no ScriptManager.
        /// </summary>
        protected void RegisterAsyncPostBackControl(Control control)
        {
            var sm = ScriptManager.GetCurrent(Page);
            if (sm != null)
            {
                sm.RegisterAsyncPostBackControl(control);
            }
        }
        protected virtual string GetValueText()
        {
            return Converter.ConvertToString(GetValue());
        }
        protected virtual object GetValue()
        {
            return PropertyDescriptor.GetValue(Instance);
        }
        /// <summary>
        /// A veto from the row's OnComponentChanging stops the change. If validation fails and a
        /// handler marks it handled, nothing is set, but OnComponentChanged still runs. A
        /// CheckoutException is shown through the page's IUIService after the grid is refreshed;
        /// without that service it is rethrown. Any other exception propagates.
        /// </summary>
        protected virtual void SetValue(object value)
        {
            PropertyGridRow row = context as PropertyGridRow;
            if (row != null)
            {
                if (!row.OnComponentChanging())
                {
                    return;
                }
            }
            try
            {
                var validationValue = ConvertValueBack(value);
                if (ValidateValue(validationValue))
                {
                    SetValueCore(validationValue);
                }
            }
            catch (System.ComponentModel.Design.CheckoutException ex)
            {
                var serviceProvider = this.Page as SelleZo.Sequence.Runtime.IServiceProviderEx;
                if (serviceProvider != null)
                {
                    var uiService = serviceProvider.GetService<IUIService>();
                    if (uiService != null)
                    {
                        // On a checkout failure the grid is rebuilt, so the old value shows again,
                        // before the error is shown; the parent row is used when the context is
                        // not a row.
                        (row ?? Row).PropertyGrid.OnRefreshGrid();
                        uiService.ShowError(ex);
                        return;
                    }
                }
                throw;
            }
            if (row != null)
            {
                row.OnComponentChanged();
            }
        }
        /// <summary>
        /// A string for an int property with Int32Converter, such as "12", becomes 12. A string
        /// that fails to parse, or one the converter cannot read, is returned unchanged for
        /// validation to judge. A non-string value assignable to the property type passes as is.
        /// Null and other values go to ConvertFrom, whose exceptions are not caught here.
        /// </summary>
        protected virtual object ConvertValueBack(object value)
        {
            object returnValue;
            if (value is string)
            {
                if (Converter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        returnValue = Converter.ConvertFromString(TypeDescriptorContext, (string)value);
                    }
                    catch
                    {
                        returnValue = value;
                    }
                }
                else
                {
                    returnValue = value;
                }
            }
            else if (value != null && PropertyDescriptor.PropertyType.IsAssignableFrom(value.GetType()))
            {
                returnValue = value;
            }
            else
            {
                returnValue = Converter.ConvertFrom(value);
            }
            return returnValue;
        }
        protected virtual void SetValueCore(object value)
        {
            PropertyDescriptor.SetValue(Instance, value);
        }
        /// <summary>
        /// A converter failure yields null, which the drop-down treats as having no standard
        /// values.
        /// </summary>
        protected ICollection GetStandardValues()
        {
            ICollection result = null;
            try
            {
                result = Converter.GetStandardValues(context);
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Validates only this member, non-recursively, with the parse context service (if any)
        /// pushed for the call. Only the first error is reported. When the grid's ValidationError
        /// handler marks it handled the method returns false; otherwise a ValidationException is
        /// thrown.
        /// </summary>
        private bool ValidateValue(object value)
        {
            bool returnValue = true;
            var validationContext = new SelleZo.Sequence.ComponentModel.ValidationContext(context, new SelleZo.Sequence.ComponentModel.ValidationErrorCollection(false));
            var currentContext = (ExpressionParseContext)TypeDescriptorContext.GetService(typeof(ExpressionParseContext));
            if (currentContext != null)
            {
                validationContext.ExpressionContextStack.Push(currentContext);
            }
            validationContext.Options.IsRecursive = false;
            Validator.GetValidator(Instance, context).ValidateMember(PropertyDescriptor.Name, value, validationContext);
            if (currentContext != null)
            {
                validationContext.ExpressionContextStack.Pop();
            }
            if (validationContext.Errors.Count > 0)
            {
                returnValue = false;
                var ex = new PropertyGrigValidationErrorEventArgs(new SelleZo.Sequence.ComponentModel.ValidationException(validationContext.Errors[0]), value, TypeDescriptorContext);
                Row.PropertyGrid.OnValidationError(ex);
                if (!ex.ExceptionHandled)
                {
                    throw new SelleZo.Sequence.ComponentModel.ValidationException(validationContext.Errors[0]);
                }
            }
            return returnValue;
        }
    }
}
