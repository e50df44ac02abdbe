/*
 * Presents a parameterless constructor of a type described by IReflectedType as a ConstructorInfo,
 * so reflection-based code can read its name, declaring type and custom attributes. The attributes
 * come from a ReflectedAttributeProvider built from the constructor arguments. The ConstructorInfo
 * overrides and the explicit IReflectedAttributeProvider members all read and write that one
 * provider. Method handles, flags and invocation are not supported and throw
 * NotSupportedException.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Globalization;
    using System.Reflection;

    internal class ReflectedConstructor : ConstructorInfo, IReflectedMember, IReflectedAttributeProvider
    {
        private IReflectedType declaringType;
        /// <summary>
        /// The only store of attributes for this constructor; every attribute query and addition
        /// goes through it.
        /// </summary>
        private IReflectedAttributeProvider attributeProvider;

        internal ReflectedConstructor(IReflectedType declaringType, params Attribute[] customAttributes)
        {
            this.declaringType = declaringType;
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
        }

        #region IProvideReflectionInfo Members

        public override string Name
        {
            // ".ctor" is the name reflection uses for instance constructors.
            get { return ".ctor"; }
        }

        public override Type ReflectedType
        {
            // Reflected and declaring type are both the underlying Type of the described type.
            get { return this.declaringType.UnderlyingType; }
        }

        public override Type DeclaringType
        {
            get { return this.declaringType.UnderlyingType; }
        }

        public override MethodAttributes Attributes
        {
            // Base-class members that read Attributes, such as IsPublic or IsStatic, throw as
            // well.
            get { throw new NotSupportedException("Attributes"); }
        }

        public override RuntimeMethodHandle MethodHandle
        {
            get { throw new NotSupportedException("MethodHandle"); }
        }

        public override object Invoke(BindingFlags invokeAttr, System.Reflection.Binder binder, object[] parameters, CultureInfo culture)
        {
            throw new NotSupportedException("Invoke");
        }

        public override MethodImplAttributes GetMethodImplementationFlags()
        {
            throw new NotSupportedException("GetMethodImplementationFlags");
        }

        public override ParameterInfo[] GetParameters()
        {
            // An empty array describes a constructor that takes no arguments.
            return new ParameterInfo[0];
        }

        public override object Invoke(object obj, BindingFlags invokeAttr, System.Reflection.Binder binder, object[] parameters, CultureInfo culture)
        {
            throw new NotSupportedException("Invoke");
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            // The inherit flag is ignored; only attributes held by the provider are returned.
            object[] retval = this.attributeProvider.GetAttributes(attributeType);
            return retval;
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            object[] retval = this.attributeProvider.GetAttributes();
            return retval;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            // An attribute type counts as defined when the provider returns a non-null attribute
            // for it.
            return this.attributeProvider.GetAttribute(attributeType) != null;
        }

        #endregion

        #region IReflectedAttributeProvider Members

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

        void IReflectedAttributeProvider.AddAttribute(Attribute attribute)
        {
            // Attributes added here appear in later GetCustomAttributes calls, since both go
            // through the same provider.
            this.attributeProvider.AddAttribute(attribute);
        }

        #endregion

        #region IReflectedMember Members

        string IReflectedMember.Name
        {
            get { return Name; }
        }

        IReflectedType IReflectedMember.DeclaringType
        {
            get { return this.declaringType; }
        }

        MemberInfo IReflectedMember.UnderlyingMember
        {
            // The object itself is its own underlying member.
            get { return this; }
        }

        #endregion
    }
}
