/*
 * Maps a single entity property or data field onto a toggle-style button and back, with behaviour
 * chosen by the button's toggle type. A checkbox-style button holds a boolean in its Checked
 * state. Radio-style buttons that share a group name in one naming container together stand for
 * one value, each button carrying its own Value. A custom toggle button shows the value through
 * which of its toggle states is selected. Toggle types other than these three are left untouched
 * in both directions.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

using System.Linq;

using System.Web.UI;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class RadButtonAdapter : BindableControlAdapter<RadButton>
	{
        public RadButtonAdapter(RadButton control) : base(control) { }

        /// <summary>
        /// Model-driven load. Checkbox mode applies only to Boolean properties, while radio and
        /// custom toggle modes skip association properties. In each case a null or empty value
        /// leaves the button's current state unchanged.
        /// </summary>
        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            BindingValue bindingValue = null;

            switch (base.Control.ToggleType)
            {
                case ButtonToggleType.CheckBox:
                    if (property.TypeKind == EntityTypeKind.Boolean)
                    {
                        bool? v = base.GetValue<bool?>(property, bindingContext);
                        if (v != null)
                        {
                            base.Control.Checked = v.Value;
                        }
                    }
                    break;
                case ButtonToggleType.Radio:
                    if (!property.IsAssociation)
                    {
                        bindingValue = base.GetBindingValue(property, bindingContext);
                        if (bindingValue != null && !bindingValue.IsEmpty)
                        {
                            var value = bindingValue.Value.ToString();
                            // Searches the whole group rather than this button alone and checks
                            // the first button whose Value equals the bound value's string form.
                            // Example: a bound value 3 becomes the string 3, so the radio in the
                            // same group with Value 3 is checked. If no button matches, nothing is
                            // checked.
                            var matchingButton = base.Control.NamingContainer.FindAllControlsOfType<RadButton>((RadButton b) => b.GroupName == base.Control.GroupName && b.ToggleType == ButtonToggleType.Radio && b.Value == value).FirstOrDefault<RadButton>();
                            if (matchingButton != null)
                            {
                                matchingButton.Checked = true;
                            }
                        }
                    }
                    break;
                case ButtonToggleType.CustomToggle:
                    if (!property.IsAssociation)
                    {
                        bindingValue = base.GetBindingValue(property, bindingContext);
                        if (bindingValue != null && !bindingValue.IsEmpty)
                        {
                            var value = bindingValue.Value.ToString();
                            // Matching is on the bound value's string form; a value with no
                            // matching toggle state leaves the current selection in place.
                            var toggleState = base.Control.FindToggleStateByValue(value);
                            if (toggleState != null)
                            {
                                toggleState.Selected = true;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Field-driven load. It covers the same three cases as the property overload, but with no
        /// Boolean or association checks, and it fetches the value by field name and declared type.
        /// </summary>
        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            BindingValue bindingValue = null;
            switch (base.Control.ToggleType)
            {
                case ButtonToggleType.CheckBox:
                    bool? v = base.GetValue<bool?>(dataField, dataType, bindingContext);
                    if (v != null)
                    {
                        base.Control.Checked = v.Value;
                    }
                    break;
                case ButtonToggleType.Radio:
                    bindingValue = base.GetBindingValue(dataField, dataType, bindingContext);
                    if (bindingValue != null && !bindingValue.IsEmpty)
                    {
                        var value = bindingValue.Value.ToString();
                        var matchingButton = base.Control.NamingContainer.FindAllControlsOfType<RadButton>((RadButton b) => b.GroupName == base.Control.GroupName && b.ToggleType == ButtonToggleType.Radio && b.Value == value).FirstOrDefault<RadButton>();
                        if (matchingButton != null)
                        {
                            matchingButton.Checked = true;
                        }
                    }
                    break;
                case ButtonToggleType.CustomToggle:
                    bindingValue = base.GetBindingValue(dataField, dataType, bindingContext);
                    if (bindingValue != null && !bindingValue.IsEmpty)
                    {
                        var value = bindingValue.Value.ToString();
                        var toggleState = base.Control.FindToggleStateByValue(value);
                        if (toggleState != null)
                        {
                            toggleState.Selected = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Model-driven save. For a non-association property, radio and custom toggle modes always
        /// write an entry, converting null when nothing is chosen, so a cleared choice reaches the
        /// dictionary instead of being omitted. Checkbox mode writes the raw Checked value without
        /// conversion.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            switch (base.Control.ToggleType)
            {
                case ButtonToggleType.CheckBox:
                    if (property.TypeKind == EntityTypeKind.Boolean)
                    {
                        dictionary[property.Name] = base.Control.Checked;
                    }
                    break;
                case ButtonToggleType.Radio:
                    if (!property.IsAssociation)
                    {
                        // Reads the first checked button in the group rather than this button's
                        // own state, so every adapter in the group reports the same value.
                        var checkedButton = base.Control.NamingContainer.FindAllControlsOfType<RadButton>((RadButton b) => b.GroupName == base.Control.GroupName && b.ToggleType == ButtonToggleType.Radio && b.Checked).FirstOrDefault<RadButton>();
                        if (checkedButton != null)
                        {
                            dictionary[property.Name] = base.ConvertValueBack(checkedButton.Value, property);
                        }
                        else
                        {
                            dictionary[property.Name] = base.ConvertValueBack(null, property);
                        }
                    }
                    break;
                case ButtonToggleType.CustomToggle:
                    if (!property.IsAssociation)
                    {
                        if (base.Control.SelectedToggleState != null)
                        {
                            dictionary[property.Name] = base.ConvertValueBack(base.Control.SelectedToggleState.Value, property);
                        }
                        else
                        {
                            dictionary[property.Name] = base.ConvertValueBack(null, property);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Field-driven save. Unlike the property overload, checkbox mode passes the Checked value
        /// through conversion to the declared data type.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            switch (base.Control.ToggleType)
            {
                case ButtonToggleType.CheckBox:
                    dictionary[dataField] = base.ConvertValueBack(base.Control.Checked, dataType);
                    break;
                case ButtonToggleType.Radio:
                    var checkedButton = base.Control.NamingContainer.FindAllControlsOfType<RadButton>((RadButton b) => b.GroupName == base.Control.GroupName && b.ToggleType == ButtonToggleType.Radio && b.Checked).FirstOrDefault<RadButton>();
                    if (checkedButton != null)
                    {
                        dictionary[dataField] = base.ConvertValueBack(checkedButton.Value, dataType);
                    }
                    else
                    {
                        dictionary[dataField] = base.ConvertValueBack(null, dataType);
                    }
                    break;
                case ButtonToggleType.CustomToggle:
                    if (base.Control.SelectedToggleState != null)
                    {
                        dictionary[dataField] = base.ConvertValueBack(base.Control.SelectedToggleState.Value, dataType);
                    }
                    else
                    {
                        dictionary[dataField] = base.ConvertValueBack(null, dataType);
                    }
                    break;
            }
        }
	}
}
