/*
 * Provides a ParameterInfo that either wraps an existing parameter or is built from a name, type,
 * position and flags, and that carries its own editable attribute list. Both public constructors
 * chain to the private one, which creates the attribute provider from the customAttributes
 * argument. They then fill the base class's Impl fields, so the standard Name, Position,
 * ParameterType and Member getters work in both cases. Attributes and UnderlyingParameter use the
 * wrapped parameter when there is one; the attribute lookups always go to the provider.
 */
using System;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    internal sealed class ReflectedParameter :
        ParameterInfo,
        IReflectedParameter,
        IReflectedAttributeProvider
    {
        #region Private Fields

        private ParameterInfo underlyingReflectedParameter;
        private IReflectedMember declaringMember;
        private IReflectedAttributeProvider attributeProvider;
        /// <summary>
        /// Read only when no wrapped parameter exists; the wrapping constructor never sets it.
        /// </summary>
        private ParameterAttributes attributes;

        #endregion

        #region Constructors

        internal ReflectedParameter(ParameterInfo baseProperty, IReflectedMember declaringMember, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.underlyingReflectedParameter = baseProperty;
            this.declaringMember = declaringMember;

            this.NameImpl = baseProperty.Name;
            this.PositionImpl = baseProperty.Position;
            this.ClassImpl = baseProperty.ParameterType;
            // Member comes from the wrapped parameter, not from declaringMember.
            this.MemberImpl = baseProperty.Member;
        }

        internal ReflectedParameter(
			string name,
			Type parameterType,
			IReflectedMember declaringMember,
			int position,
			ParameterAttributes attributes,
			params Attribute[] customAttributes
			)
            : this(customAttributes)
        {
            this.declaringMember = declaringMember;
            this.attributes = attributes;

            this.NameImpl = name;
            this.PositionImpl = position;
            this.ClassImpl = parameterType;
            // declaringMember must not be null here, because its UnderlyingMember supplies the
            // base Member.
            this.MemberImpl = declaringMember.UnderlyingMember;
        }

        private ReflectedParameter(params Attribute[] customAttributes)
        {
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
        }

        #endregion

		#region Overriden Members

		/// <summary>
		/// When overridden in a derived class, gets the attributes for this parameter.
		/// </summary>
		public override ParameterAttributes Attributes
		{
			get
            {
                if (underlyingReflectedParameter != null)
                    return underlyingReflectedParameter.Attributes;
                return attributes;
            }
		}

		#endregion

		#region IReflectedParameter Implementation
		
		string IReflectedParameter.Name
		{
			get { return this.Name; }
		}

		IReflectedMember IReflectedParameter.DeclaringMember
		{
			get { return declaringMember; }
		}

		ParameterInfo IReflectedParameter.UnderlyingParameter
		{
			get
            {
                if (underlyingReflectedParameter != null)
                    return underlyingReflectedParameter;
                // With nothing wrapped, this object itself is the underlying ParameterInfo.
                return this;
            }
		}

		Type IReflectedParameter.ParameterType
		{
			// ClassImpl is set by both public constructors, so this equals the base ParameterType.
			get { return this.ClassImpl; }
		}

		Attribute[] IReflectedAttributeProvider.GetAttributes()
		{
			return attributeProvider.GetAttributes();
		}

		Attribute[] IReflectedAttributeProvider.GetAttributes(Type attributeType)
		{
            return attributeProvider.GetAttributes(attributeType);
		}

        Attribute IReflectedAttributeProvider.GetAttribute(Type attributeType)
        {
            return attributeProvider.GetAttribute(attributeType);
        }

		void IReflectedAttributeProvider.AddAttribute(Attribute attribute)
		{
            attributeProvider.AddAttribute(attribute);
        }

        #endregion
    }
}
