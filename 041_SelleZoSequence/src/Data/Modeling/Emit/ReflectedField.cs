/*
 * A FieldInfo that either wraps an existing field or stands for a virtual field whose value is
 * read and written through delegates supplied by the caller. Each reflection member checks the
 * wrapped field first and falls back to the stored name, type, declaring type and attribute
 * provider. Attributes passed to either constructor are kept apart. For a wrapped field, the
 * FieldInfo attribute methods report the real field's attributes, while the
 * IReflectedAttributeProvider members always use the supplied set.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
	internal class ReflectedField : FieldInfo, IReflectedAttributeProvider
	{
		private FieldInfo underlyingReflectedField;
		private IReflectedAttributeProvider attributeProvider;
		private Func<string, object, object> getter;
		private Action<string, object, object> setter;
		private string name;
		private Type declaringType;
		private Type fieldType;

		public ReflectedField(FieldInfo baseField, params Attribute[] customAttributes)
		{
			this.underlyingReflectedField = baseField;
			this.name = baseField.Name;
			this.fieldType = baseField.FieldType;
			// Left null because DeclaringType reads from the wrapped field whenever one is
			// present.
			this.declaringType = null;
			this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
		}

		/// <summary>
		/// Builds a virtual field. The getter and setter receive this field's name along with the
		/// target object, so one delegate pair can serve several fields.
		/// </summary>
		public ReflectedField(Type declaringType, string name, Type fieldType, Func<string, object, object> getter, Action<string, object, object> setter, params Attribute[] customAttributes)
		{
			this.underlyingReflectedField = null;
			this.name = name;
			this.fieldType = fieldType;
			this.declaringType = declaringType;
			this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
			this.getter = getter;
			this.setter = setter;
		}

		public override string Name
		{
			get { return this.name; }
		}

		public override Type ReflectedType
		{
			get
			{
				if(this.underlyingReflectedField != null)
					return this.underlyingReflectedField.ReflectedType;
				return null;
			}
		}

		public override Type DeclaringType
		{
			get
			{
				if(this.underlyingReflectedField != null)
					return this.underlyingReflectedField.DeclaringType;
				return this.declaringType;
			}
		}

		public override FieldAttributes Attributes
		{
			get
			{
				if(this.underlyingReflectedField != null)
					return this.underlyingReflectedField.Attributes;
				// A virtual field always reports itself as public.
				return FieldAttributes.Public;
			}
		}

		public override RuntimeFieldHandle FieldHandle
		{
			get
			{
				if(this.underlyingReflectedField != null)
					return this.underlyingReflectedField.FieldHandle;
				// A virtual field has no runtime field behind it, so a default handle is returned.
				return new RuntimeFieldHandle();
			}
		}

		public override Type FieldType
		{
			get
			{
				if(this.underlyingReflectedField != null)
					return this.underlyingReflectedField.FieldType;
				return this.fieldType;
			}
		}

		public override object GetValue(object obj)
		{
			if(this.underlyingReflectedField != null)
				return this.underlyingReflectedField.GetValue(obj);
			// A virtual field built without a getter reads as null.
			if(this.getter != null)
				return this.getter(this.name, obj);
			return null;
		}

		public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
		{
			// Only the second constructor assigns a setter, so at most one branch runs. The
			// delegate path ignores invokeAttr, binder and culture, and without a setter the write
			// is silently dropped.
			if(this.underlyingReflectedField != null)
				this.underlyingReflectedField.SetValue(obj, value, invokeAttr, binder, culture);
			if(this.setter != null)
				this.setter(this.name, obj, value);
		}

		public override object[] GetCustomAttributes(Type attributeType, bool inherit)
		{
			if(this.underlyingReflectedField != null)
				return this.underlyingReflectedField.GetCustomAttributes(attributeType, inherit);
			// The inherit flag has no effect on the supplied attributes.
			object[] attributes = this.attributeProvider.GetAttributes(attributeType);
			return attributes;
		}

		public override object[] GetCustomAttributes(bool inherit)
		{
			if(this.underlyingReflectedField != null)
				return this.underlyingReflectedField.GetCustomAttributes(inherit);
			object[] attributes = this.attributeProvider.GetAttributes();
			return attributes;
		}

		public override bool IsDefined(Type attributeType, bool inherit)
		{
			if(this.underlyingReflectedField != null)
				return this.underlyingReflectedField.IsDefined(attributeType, inherit);
			// An attribute counts as defined when the provider returns a non-null instance of that
			// type.
			return this.attributeProvider.GetAttribute(attributeType) != null;
		}

		Attribute[] IReflectedAttributeProvider.GetAttributes()
		{
			return this.attributeProvider.GetAttributes();
		}

		Attribute[] IReflectedAttributeProvider.GetAttributes(Type attributeType)
		{
			return this.attributeProvider.GetAttributes(attributeType);
		}

		Attribute IReflectedAttributeProvider.GetAttribute(Type attributeType)
		{
			return this.attributeProvider.GetAttribute(attributeType);
		}

		/// <summary>
		/// For a wrapped field, an added attribute does not show up in GetCustomAttributes or
		/// IsDefined, because those methods read the real field.
		/// </summary>
		void IReflectedAttributeProvider.AddAttribute(Attribute attribute)
		{
			this.attributeProvider.AddAttribute(attribute);
		}
	}
}
