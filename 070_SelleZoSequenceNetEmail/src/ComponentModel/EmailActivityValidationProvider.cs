/*
 * Supplies design-time and validation support for email activities. The validation provider hands
 * out a validator that runs the base activity checks and then adds an error when the message has
 * no recipients in To, CC or Bcc. The type description provider sits on top of the provider
 * already registered for Activity. Its descriptor swaps the SmtpConnectionName and Message
 * property descriptors for wrappers that carry web UI editors and localized names, and its
 * CreateInstance builds an EmailActivity with a default subject and body taken from resources. The
 * Rs attributes read their text from a resource manager.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Net.Email.Utility;
using System;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Net.Email.ComponentModel
{
	public sealed class EmailActivityValidationProvider : ValidationProvider
	{
		/// <summary>
		/// The instance is cast directly to EmailActivity, so any other type raises
		/// InvalidCastException; serviceProvider is not used.
		/// </summary>
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new EmailActivityValidator((EmailActivity)instance);
		}
	}

	class EmailActivityValidator : ActivityValidator
	{
		public EmailActivityValidator(Activity instance) : base(instance) { }

		/// <summary>
		/// The base checks run first, so their errors are already in context.Errors before at most
		/// one recipients error is appended.
		/// </summary>
		protected override void ValidateInstance(ValidationContext context)
		{
			base.ValidateInstance(context);

			if (GetRecipientsCount((EmailActivity)this.Instance) == 0)
				context.Errors.Add(new ValidationError(Resources.Rs.CmEmailActicityRecipientsRequired, ValidationErrorLevel.Error, null, context.CurrentSource, null));
		}

		/// <summary>
		/// The three lists are summed, so 0 To, 0 CC and 1 Bcc gives 1 and passes validation. A
		/// null Message would throw NullReferenceException here.
		/// </summary>
		int GetRecipientsCount(EmailActivity activity)
		{
			return activity.Message.To.Count + activity.Message.CC.Count + activity.Message.Bcc.Count;
		}
	}

	sealed class EmailActivityTypeDescriptionProvider : TypeDescriptionProvider
	{
		/// <summary>
		/// Passing Activity's current provider as the parent lets every call not overridden here
		/// fall back to the descriptors Activity already has.
		/// </summary>
		public EmailActivityTypeDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(Activity))) { }

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new EmailActivityTypeDescriptor(objectType, base.GetTypeDescriptor(objectType, instance));
		}

		/// <summary>
		/// The type and constructor arguments are ignored and a fresh EmailActivity is returned.
		/// The subject is always a plain String expression, while the body format follows the new
		/// message's IsBodyHtml: HtmlString when true, String otherwise.
		/// </summary>
		public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
		{
			var activity = new EmailActivity();
			// The format is read from the freshly constructed message before the subject and body
			// are set, so it reflects the message's initial IsBodyHtml value.
			var format = activity.Message.IsBodyHtml ? 
				SelleZo.Sequence.Expressions.SqExpressionFormat.HtmlString : 
				SelleZo.Sequence.Expressions.SqExpressionFormat.String;
			activity.Message.Subject = SelleZo.Sequence.Expressions.SqExpression.Create(
				Resources.Rs.CmEmailMessageDefaultSubject,
				SelleZo.Sequence.Expressions.SqExpressionFormat.String);
			activity.Message.Body = SelleZo.Sequence.Expressions.SqExpression.Create(
				Resources.Rs.CmEmailMessageDefaultBody,
				format);
			return activity;
		}
	}

	class EmailActivityTypeDescriptor : DefaultOperationActivityTypeDescriptor<EmailActivity>
	{
		public EmailActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent) : base(objectType, parent) { }

		/// <summary>
		/// Both arguments must be non-null or Guard throws ArgumentNullException. The base runs
		/// first to fill the list, then entries named SmtpConnectionName or Message are replaced in
		/// place by index; the other entries and the list length stay unchanged.
		/// </summary>
		protected override void SetProperties(PropertyDescriptorCollection properties, System.Collections.Generic.List<PropertyDescriptor> list)
		{
			Guard.ArgumentNotNull("properties", properties);
			Guard.ArgumentNotNull("list", list);

			base.SetProperties(properties, list);

			for (int i = 0; i < list.Count; i++)
			{
				var current = list[i];
				if (current.Name == "SmtpConnectionName")
				{
					// The editor is given as an assembly-qualified type name string with
					// IWebUITypeEditor as its base type, and the display name is looked up in
					// resources under the given key.
					list[i] = new EmailActivityPropertyDescriptor(current,
							new EditorAttribute(
								"SelleZo.Sequence.Net.Email.Design.Web.UI.Editors.SMTPConnectionWebUITypeEditor, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
								typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor)),
							new RsDisplayNameAttribute("CmEmailActivitySmtpConnectionName"),
							SelleZo.Sequence.ComponentModel.BasicUIBrowsableAttribute.Yes);
				}
				else if (current.Name == "Message")
				{
					list[i] = new EmailActivityPropertyDescriptor(current,
							new EditorAttribute(
								"SelleZo.Sequence.Net.Email.Design.Web.UI.Editors.EmailMessageWebUITypeEditor, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
								typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor)),
							SelleZo.Sequence.ComponentModel.BasicUIBrowsableAttribute.Yes);
				}
			}
		}

		/// <summary>
		/// base(owner, attributes) combines the owner's attributes with the new ones, and every
		/// value operation is forwarded to owner, so only metadata differs from the wrapped
		/// descriptor.
		/// </summary>
		class EmailActivityPropertyDescriptor : PropertyDescriptor
		{
			PropertyDescriptor owner;

			internal EmailActivityPropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes) : base(owner, attributes) { this.owner = owner; }


			public override bool DesignTimeOnly { get { return this.owner.DesignTimeOnly; } }

			/// <summary>
			/// A ReadOnlyAttribute among the combined attributes takes precedence; without one, the
			/// wrapped descriptor decides.
			/// </summary>
			public override bool IsReadOnly
			{
				get
				{
					var value = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
					if (value != null)
						return value.IsReadOnly;
					return owner.IsReadOnly;
				}
			}

			public override Type ComponentType { get { return this.owner.ComponentType; } }

			public override Type PropertyType { get { return this.owner.PropertyType; } }

			public override object GetValue(object component)
			{
				return this.owner.GetValue(component);
			}

			public override bool CanResetValue(object component)
			{
				return this.owner.CanResetValue(component);
			}

			public override void ResetValue(object component)
			{
				this.owner.ResetValue(component);
			}

			public override void SetValue(object component, object value)
			{
				this.owner.SetValue(component, value);
			}

			public override bool ShouldSerializeValue(object component)
			{
				return this.owner.ShouldSerializeValue(component);
			}
		}
	}

	/// <summary>
	/// A property bag with an internal constructor; ContentLength is stored on its own and is not
	/// computed from Content.
	/// </summary>
	internal sealed class EmailAttachmentMetaData
	{
		internal Guid Id { get; set; }
		internal string FileName { get; set; }
		internal string ContentType { get; set; }
		internal int ContentLength { get; set; }
		internal Byte[] Content { get; set; }
		internal EmailAttachmentMetaData() { }

	}

	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		Func<System.Resources.ResourceManager> resourceAccessor;

		/// <summary>
		/// With no accessor given, the email assembly's Rs resource manager is used.
		/// </summary>
		public RsCategoryAttribute(string category) : this(category, () => Resources.Rs.ResourceManager) { }

		public RsCategoryAttribute(string category, Func<System.Resources.ResourceManager> resourceAccessor) : base(category) { this.resourceAccessor = resourceAccessor; }

		/// <summary>
		/// The category key is looked up through the accessor each time this is called; for a
		/// missing key, ResourceManager.GetString returns null.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
			return this.resourceAccessor().GetString(value);
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	internal sealed class RsDescriptionAttribute : DescriptionAttribute
	{
		Func<System.Resources.ResourceManager> resourceAccessor;
		bool replaced = false;

		public RsDescriptionAttribute(string description) : this(description, () => Resources.Rs.ResourceManager) { }

		public RsDescriptionAttribute(string description, Func<System.Resources.ResourceManager> resourceAccessor) : base(description) { this.resourceAccessor = resourceAccessor; }

		/// <summary>
		/// On the first read, the stored key is replaced by its resource string and the flag
		/// prevents further lookups. For example, a key K yields the text stored under K on every
		/// later read, or null if K is missing.
		/// </summary>
		public override string Description
		{
			get
			{
				if (!this.replaced)
				{
					this.replaced = true;
					this.DescriptionValue = this.resourceAccessor().GetString(base.Description);
				}
				return base.Description;
			}
		}
	}

	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		/// <summary>
		/// The chained constructor already sets DisplayNameValue through the Rs accessor, and this
		/// body sets it again from the same resource manager, so both steps produce the same value.
		/// </summary>
		public RsDisplayNameAttribute(string name) : this(name, () => Resources.Rs.ResourceManager)
		{
			this.DisplayNameValue = SelleZo.Sequence.Net.Email.Resources.Rs.ResourceManager.GetString(name);
		}

		/// <summary>
		/// base() starts with an empty display name, which is then set to the resource string
		/// stored under name, or null if that name is absent.
		/// </summary>
		public RsDisplayNameAttribute(string name, Func<System.Resources.ResourceManager> resourceAccessor) : base()
		{
			this.DisplayNameValue = resourceAccessor().GetString(name);
		}
	}
}
