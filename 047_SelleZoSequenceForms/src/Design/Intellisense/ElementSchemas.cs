/*
 * Element-side member schemas, plus a factory that classifies each reflected member of a control
 * type and adds the matching attribute or element schema to the ElementTypeSchema being built.
 * Hidden members are dropped first and events become event attributes. Properties are classified
 * by their PersistenceMode and DesignerSerializationVisibility attributes, which default to
 * Attribute and Visible. A null member stands for a type itself: an enum becomes an attribute
 * type, anything else a top-level element. Schemas of nested types come from TypeSchemaCache.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Web.UI;

	abstract class ElementMemberSchema : MemberSchema
	{
		protected ElementMemberSchema(MemberInfo memberInfo, TypeSchema baseType)
			: base(memberInfo, baseType)
		{
		}

		protected ElementMemberSchema(MemberInfo memberInfo, TypeSchema baseType, string name)
			: base(memberInfo, baseType, name)
		{
		}
	}

	abstract class ChildElementMemberSchema : ElementMemberSchema
	{
		internal ChildElementMemberSchema(PropertyInfo pi, ElementTypeSchema typeSchema)
			: base(pi, typeSchema)
		{
		}
	}

	class TypeElementMemberSchema : ElementMemberSchema
	{
		internal TypeElementMemberSchema(Type memberType, ElementTypeSchema typeSchema)
			: base(memberType, typeSchema)
		{
		}
	}

	class InnerElementMemberSchema : ChildElementMemberSchema
	{
		internal InnerElementMemberSchema(PropertyInfo pi, ElementTypeSchema typeSchema)
			: base(pi, typeSchema)
		{
		}
	}

	class InnerDefaultElementMemberSchema : ChildElementMemberSchema
	{
		internal InnerDefaultElementMemberSchema(PropertyInfo pi, ElementTypeSchema typeSchema)
			: base(pi, typeSchema)
		{
		}
	}

	/// <summary>
	/// Has only static members; the private constructor prevents instances.
	/// </summary>
	sealed class MemberSchemaFactory
	{
		/// <summary>
		/// GetSchemaType can combine Flattened with ElementInner or ElementInnerDefault.
		/// CreateSchema tests bits in a fixed order: Attribute, TopLevelElement, ElementInner,
		/// ElementInnerDefault, Event. Flattened alone, None and NotSpecified match no branch, so
		/// such members add nothing.
		/// </summary>
		[Flags]
		private enum MemberSchemaType
		{
			NotSpecified = 0x00,
			None = 0x01,
			Attribute = 0x02,
			Event = 0x04,
			ElementInner = 0x08,
			Flattened = 0x10,
			TopLevelElement = 0x20,
			ElementInnerDefault = 0x40
		}

		private MemberSchemaFactory()
		{
		}

		/// <summary>
		/// A null memberInfo means memberType itself is being registered, not a property or event
		/// of elementType.
		/// </summary>
		internal static void CreateSchema(MemberInfo memberInfo, Type memberType, ElementTypeSchema elementType)
		{
			MemberSchemaType schemaType = GetSchemaType(memberInfo, memberType);

			if ((schemaType & MemberSchemaType.Attribute) != 0)
			{
				// An enum type with no member only needs its attribute type schema built.
				if (memberInfo == null)
					TypeSchemaCache.GetAttributeTypeSchema(memberType);
				else
					CreatePropertyAttributeSchema((PropertyInfo)memberInfo, elementType);
			}
			else if ((schemaType & MemberSchemaType.TopLevelElement) != 0)
				CreateTypeElementSchema(memberType, elementType);
			else if ((schemaType & MemberSchemaType.ElementInner) != 0)
				CreateInnerElementSchema((PropertyInfo)memberInfo, elementType);
			else if ((schemaType & MemberSchemaType.ElementInnerDefault) != 0)
				CreateInnerDefaultElementSchema((PropertyInfo)memberInfo, elementType);
			else if ((schemaType & MemberSchemaType.Event) != 0)
				CreateEventSchema((EventInfo)memberInfo, elementType);
		}

		/// <summary>
		/// Only properties with a public setter, or whose type TypeHelper counts as an attribute
		/// collection, become attributes. Other read-only properties add nothing.
		/// </summary>
		private static void CreatePropertyAttributeSchema(PropertyInfo pi, ElementTypeSchema elementType)
		{
			PropertyAttributeSchema attrSchema = null;
			if (pi.GetSetMethod() != null || TypeHelper.IsAttributeCollection(pi.PropertyType))
			{
				TypeConverter typeConverter = null;
				Type memberType = pi.PropertyType;

				TypeConverterAttribute attr = (TypeConverterAttribute)TypeHelper.GetCustomAttribute(pi, typeof(TypeConverterAttribute));
				// The converter is kept only if it supports standard values and returns a non-null
				// set. Any exception from creating or querying it is swallowed, including the one
				// thrown when Type.GetType yields null.
				if (attr != null && attr.ConverterTypeName.Length > 0)
				{
					Type type = Type.GetType(attr.ConverterTypeName);
					try
					{
						TypeConverter tcInstance = (TypeConverter)Activator.CreateInstance(type);
						if (tcInstance.GetStandardValuesSupported() && tcInstance.GetStandardValues() != null)
						{
							typeConverter = tcInstance;
						}
					}
					catch
					{
					}
				}

				// Without a usable converter, a property whose type is not simple is described as
				// a string attribute.
				if (typeConverter == null && !TypeHelper.IsSimpleType(memberType))
				{
					memberType = typeof(string);
				}

				AttributeTypeSchema attributeType = TypeSchemaCache.GetAttributeTypeSchema(memberType);
				attrSchema = new PropertyAttributeSchema(pi, attributeType, typeConverter);
				elementType.AddAttributeSchema(attrSchema);
			}
		}

		private static void CreateTypeElementSchema(Type memberType, ElementTypeSchema elementType)
		{
			ElementTypeSchema memberTypeSchema = null;
			// A type that is not complex gets a member schema with a null base type schema.
			if (TypeHelper.IsComplexType(memberType))
			{
				memberTypeSchema = TypeSchemaCache.GetElementTypeSchema(memberType);
			}

			TypeElementMemberSchema memberSchema = new TypeElementMemberSchema(memberType, memberTypeSchema);
			elementType.AddElementSchema(memberSchema);
		}

		private static void CreateInnerElementSchema(PropertyInfo pi, ElementTypeSchema elementType)
		{
			ElementTypeSchema memberType = TypeSchemaCache.GetElementTypeSchema(pi.PropertyType);
			InnerElementMemberSchema memberSchema = new InnerElementMemberSchema(pi, memberType);
			elementType.AddElementSchema(memberSchema);
		}

		private static void CreateInnerDefaultElementSchema(PropertyInfo pi, ElementTypeSchema elementType)
		{
			// A simple-typed default inner property is treated as a plain attribute. For a
			// collection type, the schema is still built and cached, but no child element is
			// added.
			if (TypeHelper.IsSimpleType(pi.PropertyType))
			{
				CreatePropertyAttributeSchema(pi, elementType);
			}
			else
			{
				Type type = pi.PropertyType;
				ElementTypeSchema memberType = TypeSchemaCache.GetElementTypeSchema(type);
				InnerDefaultElementMemberSchema memberSchema = new InnerDefaultElementMemberSchema(pi, memberType);
				if (!TypeHelper.IsCollection(type))
					elementType.AddElementSchema(memberSchema);
			}
		}

		private static void CreateEventSchema(EventInfo ei, ElementTypeSchema elementType)
		{
			EventSchema attrSchema = new EventSchema(ei);
			elementType.AddAttributeSchema(attrSchema);
		}

		/// <summary>
		/// Mapping: Attribute persistence gives Attribute, or Flattened for Content. InnerProperty
		/// gives ElementInner, with Flattened added for Content. Both default-property modes give
		/// ElementInnerDefault, with Flattened added for Content. Any other combination yields
		/// NotSpecified. Hidden visibility only reaches here for Bindable members, since IsHidden
		/// drops the rest.
		/// </summary>
		private static MemberSchemaType GetSchemaType(PropertyInfo propertyInfo)
		{
			MemberSchemaType result = MemberSchemaType.NotSpecified;

			DesignerSerializationVisibilityAttribute serializationAttr = (DesignerSerializationVisibilityAttribute)TypeHelper.GetCustomAttribute(propertyInfo, typeof(DesignerSerializationVisibilityAttribute));
			DesignerSerializationVisibility serialization = (serializationAttr == null) ? DesignerSerializationVisibility.Visible : serializationAttr.Visibility;

			PersistenceModeAttribute persistenceAttr = (PersistenceModeAttribute)TypeHelper.GetCustomAttribute(propertyInfo, typeof(PersistenceModeAttribute));
			PersistenceMode persistenceMode = (persistenceAttr == null) ? PersistenceMode.Attribute : persistenceAttr.Mode;
			switch (persistenceMode)
			{
				case PersistenceMode.Attribute:
					switch (serialization)
					{
						case DesignerSerializationVisibility.Hidden:
						case DesignerSerializationVisibility.Visible:
							return MemberSchemaType.Attribute;
						case DesignerSerializationVisibility.Content:
							return MemberSchemaType.Flattened;
					}
					break;
				case PersistenceMode.InnerProperty:
					switch (serialization)
					{
						case DesignerSerializationVisibility.Hidden:
						case DesignerSerializationVisibility.Visible:
							return MemberSchemaType.ElementInner;
						case DesignerSerializationVisibility.Content:
							return MemberSchemaType.ElementInner | MemberSchemaType.Flattened;
					}
					break;
				case PersistenceMode.InnerDefaultProperty:
				case PersistenceMode.EncodedInnerDefaultProperty:
					switch (serialization)
					{
						case DesignerSerializationVisibility.Hidden:
						case DesignerSerializationVisibility.Visible:
							return MemberSchemaType.ElementInnerDefault;
						case DesignerSerializationVisibility.Content:
							return MemberSchemaType.Flattened | MemberSchemaType.ElementInnerDefault;
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// Checks run in order: a hidden member gives None, an event gives Event, and a property
		/// uses the attribute mapping. With no member, an enum gives Attribute and any other type
		/// gives TopLevelElement. A member that is neither event nor property fails the cast; the
		/// exception is swallowed and None is returned.
		/// </summary>
		private static MemberSchemaType GetSchemaType(MemberInfo memberInfo, Type type)
		{
			MemberSchemaType schemaType = MemberSchemaType.None;

			try
			{
				if (memberInfo != null)
				{
					if (IsHidden(memberInfo))
						return schemaType;

					if (memberInfo is EventInfo)
					{
						schemaType = MemberSchemaType.Event;
					}
					else
					{
						return GetSchemaType((PropertyInfo)memberInfo);
					}
				}
				else if (type != null && type.IsEnum)
				{
					schemaType = MemberSchemaType.Attribute;
				}
				else
				{
					schemaType = MemberSchemaType.TopLevelElement;
				}
			}
			catch (Exception)
			{
			}

			return schemaType;
		}

		/// <summary>
		/// Hidden means a property typed by a generic parameter or indexed, EditorBrowsable(Never),
		/// serialization Hidden without Bindable(true), or DesignOnly(true).
		/// </summary>
		private static bool IsHidden(MemberInfo mi)
		{
			bool result = false;
			if (mi is PropertyInfo)
			{
				PropertyInfo pi = (PropertyInfo)mi;
				result = (pi.PropertyType.IsGenericParameter || pi.GetIndexParameters().Length > 0);
			}

			if (!result)
			{
				EditorBrowsableAttribute attribute = (EditorBrowsableAttribute)TypeHelper.GetCustomAttribute(mi, typeof(EditorBrowsableAttribute));
				result = (attribute != null && attribute.State == EditorBrowsableState.Never);
			}

			if (!result)
			{
				DesignerSerializationVisibilityAttribute dsva = (DesignerSerializationVisibilityAttribute)TypeHelper.GetCustomAttribute(mi, typeof(DesignerSerializationVisibilityAttribute));
				if (dsva != null && dsva.Visibility == DesignerSerializationVisibility.Hidden)
				{
					BindableAttribute bindable = (BindableAttribute)TypeHelper.GetCustomAttribute(mi, typeof(BindableAttribute));
					if (bindable == null || !bindable.Bindable)
					{
						result = true;
					}
				}
			}

			if (!result)
			{
				DesignOnlyAttribute doa = (DesignOnlyAttribute)TypeHelper.GetCustomAttribute(mi, typeof(DesignOnlyAttribute));
				if (doa != null && doa.IsDesignOnly)
				{
					result = true;
				}
			}


			return result;
		}
	}
}
