/*
 * Adds an optional rollback notification to operational activities. When an activity instance
 * rolls back, the handler computes the recipients of the stored RollbackMessage for that instance
 * and its workflow instance, and queues message instances through the messaging service. The
 * handler is hooked only in a workflow definition context and only if the message exists and is
 * enabled at attach time. The nested type description provider swaps the descriptor of the Message
 * property. The replacement carries category, display name and web editor attributes and a
 * converter that treats the message as an on/off switch: true creates a fresh RollbackMessage, and
 * false removes it.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Sequence.Activities
{
    [WorkflowElementExtension("f98e8b73-1c2b-4f27-9395-42eb0cedd397", DisplayName = "Rollback Message"), TypeDescriptionProvider(typeof(SendMessageActivityRollbackExtension.SendMessageActivityRollbackTypeDescriptionProvider))]
    public sealed class SendMessageActivityRollbackExtension : WorkflowElementExtension<OperationalActivity>, INativeWorkflowElementExtension
    {
        public SendMessageActivityRollbackExtension()
        {
        }

        /// <summary>
        /// The subscription is decided once, at attach time. A message that is added or enabled
        /// after the extension is attached does not subscribe the handler by itself.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (Owner.Context is WorkflowDefinitionContext && this.IsActive)
                Owner.InstanceRollingBack += OnActivityInstanceRollingBack;
        }

        /// <summary>
        /// Applies the same test as OnAttached before unsubscribing, and unsubscribes before
        /// calling the base, which is the reverse of the order in OnAttached.
        /// </summary>
        protected override void OnDetached()
        {
            if (Owner.Context is WorkflowDefinitionContext && this.IsActive)
                Owner.InstanceRollingBack -= OnActivityInstanceRollingBack;

            base.OnDetached();
        }

        /// <summary>
        /// Stored under the key "RollbackMessage". The internal setter is reached from the property
        /// descriptor's SetValue, and the guard checks the value's type before the cast.
        /// </summary>
        public Message Message
        {
            get { return Get<RollbackMessage>("RollbackMessage"); }
            internal set
            {
                Guard.ArgumentIsOfType("value", typeof(RollbackMessage), value, true);
                Set("RollbackMessage", (RollbackMessage)value);
            }
        }

        /// <summary>
        /// True only when a message is present and enabled; OnAttached and OnDetached use it to
        /// decide whether to touch the event.
        /// </summary>
        private bool IsActive
        {
            get
            {
                var message = this.Message;
                return message != null && message.Enabled;
            }
        }

        /// <summary>
        /// Enabled is checked again here because it can change after subscription. Message
        /// instances are added only when at least one recipient is computed, and they are tied to
        /// the rolling-back instance's workflow instance.
        /// </summary>
        private void OnActivityInstanceRollingBack(object sender, ActivityInstanceEventArgs e)
        {
            var activity = e.ActivityInstance;
            var message = Message;
            if (message != null && message.Enabled)
            {
                var recipients = message.CalculateRuntimeRecipients(activity.WorkflowInstance, activity, null);
                if (recipients.Count > 0)
                {
                    activity.WorkflowInstance.Engine.GetServiceWithCheck<IMessagingService>().AddMessageInstances(activity.WorkflowInstance, null, recipients, message);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no message. Otherwise it returns the cached template for the
        /// parent activity's type and the current UI culture.
        /// </summary>
        public Message GetRollbackMessageTemplate()
        {
            if (Message == null)
                return null;

            return ((RollbackMessage)Message).Template;
        }

        /// <summary>
        /// Wraps the provider that TypeDescriptor returns for the extension type, and passes each
        /// descriptor that provider builds through the custom descriptor below.
        /// </summary>
        internal class SendMessageActivityRollbackTypeDescriptionProvider : TypeDescriptionProvider
        {
            public SendMessageActivityRollbackTypeDescriptionProvider()
                : base(TypeDescriptor.GetProvider(typeof(SendMessageActivityRollbackExtension)))
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new SendMessageActivityRollbackTypeDescriptor(base.GetTypeDescriptor(objectType, instance));
            }

            private class SendMessageActivityRollbackTypeDescriptor : CustomTypeDescriptor
            {
                public SendMessageActivityRollbackTypeDescriptor(ICustomTypeDescriptor parent)
                    : base(parent)
                {
                }

                public override PropertyDescriptorCollection GetProperties()
                {
                    return GetProperties(null);
                }

                /// <summary>
                /// Copies every property in its original order, replacing only the one named
                /// "Message". The replacement has the behavior category, the rollback display name,
                /// the web editor and BasicUIBrowsable set to No.
                /// </summary>
                public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
                {
                    var originalProperties = base.GetProperties(attributes);
                    var newProperties = new List<PropertyDescriptor>();
                    foreach (PropertyDescriptor pd in originalProperties)
                    {
                        if (pd.Name == "Message")
                        {
                            RollbackMessagePropertyDescriptor desc = new RollbackMessagePropertyDescriptor(pd,
                                                                        new RsCategoryAttribute("CmActivityBehaviorCategory"),
                                                                        new RsDisplayNameAttribute("CmActivityRollbackMessageDisplayName"),
                                                                        new EditorAttribute("SelleZo.Sequence.Design.Web.UI.Editors.RollbackMessageWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
                                                                        BasicUIBrowsableAttribute.No);
                            newProperties.Add(desc);
                        }
                        else
                        {
                            newProperties.Add(pd);
                        }
                    }
                    return new PropertyDescriptorCollection(newProperties.ToArray());
                }

            }

            /// <summary>
            /// Forwards most members to the wrapped descriptor. IsReadOnly is forced to false and
            /// SetValue calls the internal setter directly, because the public Message property has
            /// no public setter. PropertyType is reported as RollbackMessage so the converter and
            /// editor work on that type.
            /// </summary>
            private class RollbackMessagePropertyDescriptor : PropertyDescriptor
            {
                private PropertyDescriptor owner;

                internal RollbackMessagePropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes)
                    : base(owner, attributes)
                {
                    this.owner = owner;
                }

                public override TypeConverter Converter
                {
                    get
                    {
                        // A new converter is created on every read; it holds no state.
                        return new RollbackMessageConverter();
                    }
                }

                public override bool DesignTimeOnly
                {
                    get
                    {
                        return this.owner.DesignTimeOnly;
                    }
                }

                public override bool IsReadOnly
                {
                    get
                    {
                        return false;
                    }
                }

                public override Type ComponentType
                {
                    get
                    {
                        return this.owner.ComponentType;
                    }
                }

                public override Type PropertyType
                {
                    get
                    {
                        return typeof(RollbackMessage);
                    }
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
                /// Components that are not the extension are ignored. A value of any type other
                /// than RollbackMessage makes the cast throw, while null passes through and clears
                /// the message.
                /// </summary>
                public override void SetValue(object component, object value)
                {
                    SendMessageActivityRollbackExtension owner = component as SendMessageActivityRollbackExtension;
                    if (owner != null)
                        owner.Message = (RollbackMessage)value;
                }

                public override bool ShouldSerializeValue(object component)
                {
                    return this.owner.ShouldSerializeValue(component);
                }
            }

            /// <summary>
            /// Maps the message to a bool or string and back: a present message is true and a
            /// missing one is false.
            /// </summary>
            private class RollbackMessageConverter : TypeConverter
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
                /// A string that does not parse, such as "yes", leaves hasMessage false and removes the
                /// message, as false does.
                /// </summary>
                public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
                {
                    if (value is bool)
                    {
                        if ((bool)value == false)
                            return null;

                        return new RollbackMessage();
                    }

                    // bool.TryParse ignores case, so "true" and "TRUE" both create a message.
                    if (value is string)
                    {
                        bool hasMessage;
                        bool.TryParse((string)value, out hasMessage);
                        if (hasMessage == false)
                            return null;

                        return new RollbackMessage();
                    }

                    return base.ConvertFrom(context, culture, value);
                }

                /// <summary>
                /// The string form comes from bool.ToString, so "True" and "False" round-trip
                /// through ConvertFrom.
                /// </summary>
                public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
                {
                    if (destinationType == typeof(bool))
                        return value != null;

                    if (destinationType == typeof(string))
                    {
                        if (value != null)
                            return true.ToString();
                        return false.ToString();
                    }

                    return base.ConvertTo(context, culture, value, destinationType);
                }
            }
        }
    }
}
