/*
 * Attribute-side member schemas: each wraps a reflected member and the schema of its value type,
 * and reports the fixed values the editor can offer. Values come, in order of preference, from a
 * stored TypeConverter's standard values, an enum's names, or "false" and "true" for bool. Events
 * never offer values, which lets them carry a null base type.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Reflection;

	abstract class AttributeMemberSchema : MemberSchema
	{
		TypeConverter typeConverter;

		protected AttributeMemberSchema(MemberInfo memberInfo, TypeSchema baseType, TypeConverter typeConverter)
			: base(memberInfo, baseType)
		{
			this.typeConverter = typeConverter;
		}

		protected AttributeMemberSchema(MemberInfo memberInfo, TypeSchema baseType, string name, TypeConverter typeConverter)
			: base(memberInfo, baseType, name)
		{
			this.typeConverter = typeConverter;
		}

		internal virtual bool HasStandardValues
		{
			get
			{
				// This must stay true exactly when StandardValues returns non-null; the three
				// conditions mirror the branches below.
				return (typeConverter != null || BaseType.Type.IsEnum || typeof(bool) == BaseType.Type);
			}
		}

		internal virtual string[] StandardValues
		{
			get
			{
				if (typeConverter != null)
				{
					List<string> values = new List<string>();
					foreach (object value in typeConverter.GetStandardValues())
					{
						// Invariant conversion keeps the offered values independent of the current
						// culture.
						values.Add(typeConverter.ConvertToInvariantString(value));
					}
					return values.ToArray();
				}
				else if (BaseType.Type.IsEnum)
				{
					return Enum.GetNames(BaseType.Type);
				}
				else if (typeof(bool) == BaseType.Type)
				{
					return new string[] { "false", "true" };
				}
				return null;
			}
		}
	}

	class PropertyAttributeSchema : AttributeMemberSchema
	{
		public PropertyAttributeSchema(PropertyInfo pi, AttributeTypeSchema attributeType, TypeConverter typeConverter)
			: base(pi, attributeType, typeConverter)
		{
		}
	}

	class TypeAttributeMemberSchema : AttributeMemberSchema
	{
		internal TypeAttributeMemberSchema(Type type)
			: base(type, TypeSchemaCache.GetAttributeTypeSchema(type), null)
		{
		}
	}

	class EventSchema : AttributeMemberSchema
	{
		/// <summary>
		/// An event appears as an attribute named "On" plus the event name, so Click becomes
		/// OnClick; it has no base type schema.
		/// </summary>
		internal EventSchema(EventInfo ei)
			: base(ei, null, "On" + ei.Name, null)
		{
		}

		internal override bool HasStandardValues
		{
			get
			{
				return false;
			}
		}
		internal override string[] StandardValues
		{
			get
			{
				return null;
			}
		}
	}
}
