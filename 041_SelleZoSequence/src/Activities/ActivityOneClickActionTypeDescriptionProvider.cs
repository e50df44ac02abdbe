/*
 * Changes how the OneClickAction property of one click action extensions is described to
 * designers, and passes every other property through unchanged. The provider wraps the inherited
 * type descriptor in a custom descriptor whose GetProperties rebuilds the property collection. In
 * that collection the OneClickAction entry becomes a OneClickActionPropertyDescriptor, which adds
 * category, display name and web editor attributes. That descriptor reads and resets through the
 * original descriptor but writes through IActivityOneClickActionExtension. Its converter shows the
 * action as a yes/no value: an action means true, and null means false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    class ActivityOneClickActionTypeDescriptionProvider : TypeDescriptionProvider
    {
        public ActivityOneClickActionTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(ActivityOneClickActionTypeDescriptionProvider)))
        {

        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // Called on each descriptor request; a new wrapper is built each time, and its parent
            // comes from the base provider.
            return new ActivityOneClickActionTypeDescription(base.GetTypeDescriptor(objectType, instance));
        }

        class ActivityOneClickActionTypeDescription : CustomTypeDescriptor
        {
            public ActivityOneClickActionTypeDescription(ICustomTypeDescriptor parent)
                : base(parent)
            {

            }

            public override PropertyDescriptorCollection GetProperties()
            {
                // Sends the parameterless overload through the filtered one, so both overloads
                // return the same substituted set.
                return this.GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                PropertyDescriptorCollection props = base.GetProperties(attributes);
                List<PropertyDescriptor> replacements = new List<PropertyDescriptor>();

                // Property order is kept: each descriptor is copied across in place, so only the
                // entry named OneClickAction changes.
                foreach (PropertyDescriptor descriptor in props)
                {
                    if (descriptor.Name == "OneClickAction")
                    {
                        // The new descriptor keeps the original's attributes and merges in these
                        // three. The category and display name text is resolved through the
                        // supplied resource manager function.
                        replacements.Add(new OneClickActionPropertyDescriptor(descriptor,
                            new RsCategoryAttribute("CmActivityBehaviorCategory", () => RsEx.ResourceManager),
                            new RsDisplayNameAttribute("CmOneClickActionTaskActivityDisplayName", () => RsEx.ResourceManager),
                            new EditorAttribute("SelleZo.Sequence.Design.Web.UI.Editors.ActivityOneClickActionWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
                                typeof(IWebUITypeEditor))));
                    }
                    else
                    {
                        replacements.Add(descriptor);
                    }
                }

                return new PropertyDescriptorCollection(replacements.ToArray());
            }
        }

        class OneClickActionPropertyDescriptor : PropertyDescriptor
        {
            PropertyDescriptor owner;

            /// <summary>
            /// Keeps the original descriptor so that reads, resets, serialization checks and the
            /// component type can be delegated to it.
            /// </summary>
            internal OneClickActionPropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes)
                : base(owner, attributes)
            {
                this.owner = owner;
            }

            public override TypeConverter Converter
            {
                // A new converter is returned on every access; it holds no state.
                get { return new OneClickActionConverter(); }
            }

            public override bool DesignTimeOnly
            {
                get { return owner.DesignTimeOnly; }
            }

            public override bool IsReadOnly
            {
                // Always writable, whatever the original descriptor reports, because writes go
                // through the extension interface.
                get { return false; }
            }

            public override Type ComponentType
            {
                get { return this.owner.ComponentType; }
            }

            public override Type PropertyType
            {
                get { return typeof(OneClickAction); }
            }

            public override bool CanResetValue(object component)
            {
                return this.owner.CanResetValue(component);
            }

            public override void ResetValue(object component)
            {
                this.owner.ResetValue(component);
            }

            public override object GetValue(object component)
            {
                return this.owner.GetValue(component);
            }

            /// <summary>
            /// A component that does not implement IActivityOneClickActionExtension is left
            /// unchanged without error. A null value clears the action, and a value of any type
            /// other than OneClickAction fails the cast.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                IActivityOneClickActionExtension extension = component as IActivityOneClickActionExtension;
                if (extension != null)
                {
                    extension.OneClickAction = (OneClickAction)value;
                }
            }

            public override bool ShouldSerializeValue(object component)
            {
                return this.owner.ShouldSerializeValue(component);
            }
        }

        class OneClickActionConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(bool) || destinationType == typeof(string))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(bool) || sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Maps a yes/no input to whether an action exists: false gives null (no action), and
            /// true gives a fresh OneClickAction.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (value is bool)
                {
                    bool hasAction = (bool)value;
                    if (!hasAction)
                        return null;
                    return new OneClickAction();
                }
                else if (value is string)
                {
                    bool hasAction = false;
                    // A string that does not parse leaves hasAction false, so "yes" or an empty
                    // string removes the action. "True" or "true" creates one, because
                    // Boolean.TryParse ignores case.
                    Boolean.TryParse((string)value, out hasAction);
                    if (!hasAction)
                        return null;
                    return new OneClickAction();
                }
                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Reverse of ConvertFrom: any non-null action converts to true or "True", and null
            /// converts to false or "False".
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(bool))
                    return value != null;
                else if (destinationType == typeof(string))
                {
                    if (value != null)
                        return Boolean.TrueString;
                    return Boolean.FalseString;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
