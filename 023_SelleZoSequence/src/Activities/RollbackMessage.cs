/*
 * System message sent when an activity rolls back. While UseTemplate is true, its format, subject,
 * body and recipients come from a template built for the parent activity's type and the current UI
 * culture, and editing those properties throws. Switching UseTemplate on clears the message's own
 * values. Templates are built from global resources the first time they are needed and kept in a
 * static cache that all instances share. The message cannot be a popup and has no dynamic settings
 * or recipient restriction. It reports System as its source and uses a fixed template name, and
 * setting either of those throws.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    internal sealed class RollbackMessage : Message
    {
        /// <summary>
        /// Cache keyed by activity type full name and UI culture LCID. Readers look entries up
        /// without locking, and writers publish a new copy while holding lockObject, so a
        /// dictionary that has already been published is never modified.
        /// </summary>
        static IDictionary<string, Message> templates = new Dictionary<string, Message>();
        /// <summary>
        /// Shared instance returned as the template when Parent is not an Activity.
        /// </summary>
        static Message emptyMessage = new Message();
        static object lockObject = new object();

        public RollbackMessage()
        {
        }

        public override bool SupportsPopup { get { return false; } }

        public override bool SupportsDynamicSettings { get { return false; } }

        public override bool SupportsRecipientsRestriction { get { return false; } }

        public override Guid CustomType { get { return new Guid("e993b9f3-3a3f-4de6-b38b-a086a1729ca1"); } }

        public override bool Enabled
        {
            get { return Get<bool>("Enabled", true); }
            set { Set("Enabled", value); }
        }

        /// <summary>
        /// Defaults to true. Reset runs before the flag is stored, and because it writes raw
        /// values, the guarded setters below do not throw in either mode.
        /// </summary>
        public bool UseTemplate
        {
            get { return Get<bool>("UseTemplate", true); }
            set
            {
                if (value == true)
                    Reset();

                Set("UseTemplate", value);
            }
        }

        /// <summary>
        /// Together with the LocalizationMode setter, this keeps Recipient mode from being stored
        /// while IsCalculatedOnce is true. Whichever of the two is set second, Recipient becomes
        /// Inherited.
        /// </summary>
        public override bool IsCalculatedOnce
        {
            get { return Get<bool>("IsCalculatedOnce", false); }
            set
            {
                Set("IsCalculatedOnce", value);
                if (value == true && LocalizationMode == MessageLocalizationMode.Recipient)
                    LocalizationMode = MessageLocalizationMode.Inherited;
            }
        }

        public override MessageLocalizationMode LocalizationMode
        {
            get { return Get("LocalizationMode", MessageLocalizationMode.Inherited); }
            set { Set("LocalizationMode", value == MessageLocalizationMode.Recipient && IsCalculatedOnce ? MessageLocalizationMode.Inherited : value); }
        }

        public override MessageMode Mode
        {
            get { return Get("Mode", MessageMode.None); }
            set { Set("Mode", value); }
        }

        /// <summary>
        /// Reads from the template in template mode and otherwise returns the localized stored
        /// value. The setter throws in template mode and skips the store when the value equals the
        /// current one.
        /// </summary>
        public override MessageFormat Format
        {
            get
            {
                if (UseTemplate)
                    return Template.Format;

                return GetLocalized<MessageFormat>("Format");
            }
            set
            {
                if (UseTemplate)
                    throw ThrowUtil.CannotEditMessageWhileUseTemplateIsTrue();

                if (this.Format != value)
                    Set("Format", value);
            }
        }

        [ExpressionValidation(IsRequired = true), LocalizableMember]
        public override SqExpression Subject
        {
            get
            {
                if (UseTemplate)
                    return Template.Subject;

                return GetLocalized<SqExpression>("Subject");
            }
            set
            {
                if (UseTemplate)
                    throw ThrowUtil.CannotEditMessageWhileUseTemplateIsTrue();

                // The empty-string expression is stored as null, so clearing the subject leaves no
                // stored value.
                if (value == SqExpression.EmptyString)
                {
                    Set<SqExpression>("Subject", null);
                    return;
                }

                if (this.Subject != value)
                    Set("Subject", value);
            }
        }

        [ExpressionValidation(IsRequired = true), LocalizableMember]
        public override SqExpression Body
        {
            get
            {
                if (UseTemplate)
                    return Template.Body;

                return GetLocalized<SqExpression>("Body");
            }
            set
            {
                if (UseTemplate)
                    throw ThrowUtil.CannotEditMessageWhileUseTemplateIsTrue();

                // As with Subject, an empty expression clears the stored body.
                if (value == SqExpression.EmptyString)
                {
                    Set<SqExpression>("Body", null);
                    return;
                }

                if (this.Body != value)
                    Set("Body", value);
            }
        }

        /// <summary>
        /// In template mode this returns the template's collection. Otherwise it returns the
        /// message's own collection, which is created on first access and so is never null.
        /// </summary>
        public override RecipientSetCollection Recipients
        {
            get
            {
                RecipientSetCollection result = this.Get<RecipientSetCollection>("Recipients");
                if (UseTemplate)
                    return Template.Recipients;

                result = this.GetOrCreate<RecipientSetCollection>("Recipients");
                return result;
            }
        }

        /// <summary>
        /// Uses the parent activity's type; a parent that is not an Activity yields the shared
        /// empty message.
        /// </summary>
        internal Message Template
        {
            get { return GetTemplate(Parent as Activity); }
        }

        public override string MessageTemplate
        {
            get
            {
                return MessageTemplateDefinition.DefaultMessageTemplateName;
            }
            set
            {
                throw new NotSupportedException("Setting a value to MessageTemplate property of type " + GetType().FullName + " is not supported.");
            }
        }

        /// <summary>
        /// Writes through Set directly rather than through the property setters, so it works while
        /// UseTemplate is true; the format goes back to PlainText.
        /// </summary>
        public void Reset()
        {
            Set<SqExpression>("Subject", null);
            Set<SqExpression>("Body", null);
            Set<RecipientSetCollection>("Recipients", null);
            Set("Format", MessageFormat.PlainText);
        }

        /// <summary>
        /// Example key: an activity of type Ns.Approve under a UI culture with LCID 1033 gives
        /// "Ns.Approve_1033". A miss is checked again under the lock, so two threads do not both
        /// build the template for the same key.
        /// </summary>
        private Message GetTemplate(Activity activity)
        {
            if (activity == null)
                return emptyMessage;

            Message template;
            string key = activity.GetType().FullName + "_" + (LocalizationContext.Current != null ? LocalizationContext.Current.UICulture.LCID : Thread.CurrentThread.CurrentUICulture.LCID);
            if (!templates.TryGetValue(key, out template))
            {
                lock (lockObject)
                {
                    if (!templates.TryGetValue(key, out template))
                    {
                        template = new Message();

                        // Requires the activity to have a Context, whose provider supplies the
                        // global resource manager.
                        var rm = activity.Context.Provider.GetService<IResourceManagerProvider>().GetGlobalResourceManager();

                        SqExpressionFormat bodyFormat = (template.Format == MessageFormat.Html) ? SqExpressionFormat.HtmlString : SqExpressionFormat.String;

                        // Subject and Body stay unset when no resource text is found anywhere
                        // along the type hierarchy.
                        string resourceValue = GetResourceString(activity, rm, "Subject");
                        if (!String.IsNullOrEmpty(resourceValue))
                            template.Subject = SqExpression.Create(resourceValue, SqExpressionFormat.String);

                        resourceValue = GetResourceString(activity, rm, "Body");
                        if (!String.IsNullOrEmpty(resourceValue))
                            template.Body = SqExpression.Create(resourceValue, bodyFormat);

                        RecipientSet recipientSet = new RecipientSet();

                        // Message activities notify the recipients of the activity's messages.
                        // Other activities notify the user who last updated the activity, and only
                        // when its status is Completed.
                        if (activity is IMessageActivity)
                            recipientSet.Recipients.Add(new ExpressionUserRecipient() { Expression = SqExpression.Object("act.Messages.Select(To)"), Name = "act.Messages.Select(To)" });
                        else
                            recipientSet.Recipients.Add(new ExpressionUserRecipient() { Expression = SqExpression.Object("IIF(act.Status=\"Completed\", act.UpdatedBy, null)"), Name = "IIF(act.Status=\"Completed\", act.UpdatedBy, null)" });

                        template.Recipients.Add(recipientSet);

                        template.Format = MessageFormat.PlainText;

                        // Copy-on-write: a new dictionary with the added entry replaces the static
                        // reference in one atomic swap.
                        var copy = new Dictionary<string, Message>(templates);
                        copy.Add(key, template);
                        Interlocked.Exchange(ref templates, copy);
                    }
                }
            }

            return template;
        }

        /// <summary>
        /// Tries keys from the concrete type up through its base types and stops before
        /// WorkflowElement, which is not tried. For a type named ApproveActivity and postfix
        /// Subject, it looks up "ApproveActivityRollbackMessageSubject", then the same key built
        /// from the base type's name. It returns the first non-empty value, or the last lookup's
        /// null or empty result when nothing matched.
        /// </summary>
        private string GetResourceString(Activity activity, ResourceManager rm, string postfix)
        {
            string resourceValue = null;

            for (Type t = activity.GetType(); t != typeof(WorkflowElement); t = t.BaseType)
            {
                string resourceKey = t.Name + "RollbackMessage" + postfix;
                resourceValue = rm.GetString(resourceKey);
                if (String.IsNullOrEmpty(resourceValue) == false)
                    break;
            }

            return resourceValue;
        }

        public override MessageSource Source
        {
            get { return MessageSource.System; }
            set { throw new NotSupportedException(String.Format("Setting a value to Source property of type {0} is not supprted.", GetType().FullName)); }
        }
    }
}
