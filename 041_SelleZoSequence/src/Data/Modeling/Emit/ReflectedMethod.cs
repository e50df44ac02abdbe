/*
 * Presents a method to reflection consumers in one of two modes: wrapping an existing MethodInfo,
 * or standing in for a method that exists only by name and runs through an invoker delegate. Each
 * MethodInfo override checks whether a wrapped method is present and forwards to it; otherwise it
 * answers from the stored name, the declaring IReflectedType, the attribute provider and the
 * parameters registered through AddParameter. The IReflectedAttributeProvider and IReflectedMethod
 * members read only the local attribute provider and parameter list in both modes. Attributes
 * passed to the constructor are therefore visible through the interface even when
 * MethodInfo.GetCustomAttributes reports the wrapped method's own attributes. In delegate mode,
 * parameters must be added before GetParameters, ReturnType or ReturnParameter give meaningful
 * answers.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Reflection.Emit;

    internal class ReflectedMethod : MethodInfo, IReflectedMethod
    {
        /// <summary>
        /// When non-null, selects wrapping mode: every MethodInfo override forwards here instead of
        /// using the name, invoker or local parameter list.
        /// </summary>
        private MethodInfo underlyingReflectedMethod;
        /// <summary>
        /// Used only in delegate mode; in wrapping mode Name comes from the wrapped method.
        /// </summary>
        private string name;
        private IReflectedAttributeProvider attributeProvider;
        private IReflectedType declaringType;
        private List<IReflectedParameter> parameters;
        private IReflectedParameter returnParameter;
        /// <summary>
        /// Receives the method name, the target object and the argument array, so one delegate can
        /// serve several methods of a type by switching on the name.
        /// </summary>
        private Func<string, object, object[], object> invoker;

        /// <summary>
        /// Chaining to the attribute constructor first means the attribute provider and the empty
        /// parameter list exist before the wrapped method is stored.
        /// </summary>
        internal ReflectedMethod(MethodInfo baseMethod, IReflectedType declaringType, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.underlyingReflectedMethod = baseMethod;
            this.declaringType = declaringType;
        }

        /// <summary>
        /// Delegate mode: underlyingReflectedMethod is set to null so every override takes its
        /// local branch. declaringType must be non-null because DeclaringType dereferences it.
        /// </summary>
        internal ReflectedMethod(string name, IReflectedType declaringType, Func<string, object, object[], object> invoker, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.name = name;
            this.underlyingReflectedMethod = null;
            this.declaringType = declaringType;
            this.invoker = invoker;
        }

        /// <summary>
        /// Sets up the pieces both modes share; called on its own, it leaves name, declaring type
        /// and invoker unset.
        /// </summary>
        public ReflectedMethod(params Attribute[] customAttributes)
        {
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
            this.parameters = new List<IReflectedParameter>();
        }

        #region Override of MethodInfo methods

        public override MethodAttributes Attributes
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.Attributes;
                }
                else
                {
                    // Delegate-mode methods report only as public, with no static, virtual or
                    // other flags.
                    return MethodAttributes.Public;
                }
            }
        }

        public override string Name
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.Name;
                }
                else
                {
                    return this.name;
                }
            }
        }

        public override Type ReflectedType
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.ReflectedType;
                }
                else
                {
                    return null;
                }
            }
        }

        public override RuntimeMethodHandle MethodHandle
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.MethodHandle;
                }
                else
                {
                    // An empty handle that does not identify any runtime method.
                    return default(RuntimeMethodHandle);
                }
            }
        }

        public override Type DeclaringType
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.DeclaringType;
                }
                else
                {
                    // Resolves the IReflectedType to its System.Type, so declaringType has to be
                    // set in this mode.
                    return this.declaringType.UnderlyingType;
                }
            }
        }

        public override Type ReturnType
        {
            get
            {
                // Goes through the MethodInfo ReturnParameter. In wrapping mode this gives the
                // wrapped method's return type; in delegate mode it gives the type of the
                // registered return parameter's UnderlyingParameter, and void when none was
                // registered.
                var returnParameter = this.ReturnParameter;
                if (returnParameter != null)
                {
                    return returnParameter.ParameterType;
                }

                return typeof(void);
            }
        }

        public override ParameterInfo ReturnParameter
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod.ReturnParameter;
                }
                else
                {
                    // The cast selects the IReflectedMethod implementation, which returns the
                    // field set by AddParameter, instead of recursing into this property.
                    var returnParameter = ((IReflectedMethod)this).ReturnParameter;
                    if (returnParameter != null)
                    {
                        return returnParameter.UnderlyingParameter;
                    }
                }

                return null;
            }
        }

        public override ICustomAttributeProvider ReturnTypeCustomAttributes
        {
            // In delegate mode with no return parameter registered, this is null.
            get { return this.ReturnParameter; }
        }

        public override MethodInfo GetBaseDefinition()
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.GetBaseDefinition();
            }

            return null;
        }

        public override MethodImplAttributes GetMethodImplementationFlags()
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.GetMethodImplementationFlags();
            }

            // A delegate-backed method has no implementation flags, so asking for them in that
            // mode throws.
            throw new NotSupportedException();
        }

        public override ParameterInfo[] GetParameters()
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.GetParameters();
            }

            // Projects the registered parameters to ParameterInfo in the order they were added.
            // The return parameter is kept separately and is not included.
            return this.parameters.Select(p => p.UnderlyingParameter).ToArray();
        }

        public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, System.Globalization.CultureInfo culture)
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.Invoke(obj, invokeAttr, binder, parameters, culture);
            }
            else
            {
                // Binding flags, binder and culture are ignored; the arguments array is handed to
                // the invoker unchanged, together with the name.
                return this.invoker(this.name, obj, parameters);
            }
        }

        public override Object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.GetCustomAttributes(attributeType, inherit);
            }

            // In delegate mode the inherit flag has no effect; only attributes given to the
            // constructor or added later are searched.
            var attributes = this.attributeProvider.GetAttributes(attributeType);
            return attributes;
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.GetCustomAttributes(inherit);
            }

            var attributes = this.attributeProvider.GetAttributes();

            return attributes;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            if (this.underlyingReflectedMethod != null)
            {
                return this.underlyingReflectedMethod.IsDefined(attributeType, inherit);
            }
            else
            {
                // Counts as defined when the provider finds a matching attribute.
                return this.attributeProvider.GetAttribute(attributeType) != null;
            }
        }

        #endregion Override of MethodInfo methods

        #region Implementation of IReflectedMember

        string IReflectedMember.Name
        {
            get { return this.Name; }
        }

        IReflectedType IReflectedMember.DeclaringType
        {
            get { return this.declaringType; }
        }

        MemberInfo IReflectedMember.UnderlyingMember
        {
            get
            {
                if (this.underlyingReflectedMethod != null)
                {
                    return this.underlyingReflectedMethod;
                }

                // A delegate-mode method has no separate underlying member, so the wrapper itself
                // is returned and callers get a non-null MemberInfo in both modes.
                return this;
            }
        }

        #endregion Implementation of IReflectedMember

        #region Implementation of IReflectedAttributeProvider

        /// <summary>
        /// These members use the local provider in both modes, unlike GetCustomAttributes, which
        /// forwards to the wrapped method when one is present.
        /// </summary>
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
            this.attributeProvider.AddAttribute(attribute);
        }

        #endregion Implementation of IReflectedAttributeProvider

        #region Implementation of IReflectedMethod

        Type IReflectedMethod.ReturnType
        {
            get
            {
                // Reads the field directly. In wrapping mode this is void unless a return
                // parameter was added through AddParameter, even when the wrapped method returns a
                // value.
                if (this.returnParameter != null)
                {
                    return this.returnParameter.ParameterType;
                }

                return typeof(void);
            }
        }

        IReflectedParameter IReflectedMethod.ReturnParameter
        {
            get
            {
                return this.returnParameter;
            }
        }

        IReflectedParameter[] IReflectedMethod.GetParameters()
        {
            // Returns a copy, so callers cannot add to or reorder the internal list.
            return this.parameters.ToArray();
        }

        IReflectedParameter IReflectedMethod.GetParameter(string parameterName)
        {
            // Uses case-sensitive ordinal comparison. The first of any duplicate names wins, and
            // null comes back when nothing matches; the return parameter is not searched.
            return this.parameters.FirstOrDefault(p => p.Name == parameterName);
        }

        void IReflectedMethod.AddParameter(IReflectedParameter parameter)
        {
            // A retval parameter replaces any earlier return parameter, and other parameters are
            // appended, so call order defines parameter order. The parameter's UnderlyingParameter
            // must be non-null.
            if (parameter.UnderlyingParameter.IsRetval)
            {
                this.returnParameter = parameter;
            }
            else
            {
                this.parameters.Add(parameter);
            }
        }

        #endregion Implementation of IReflectedMethod
    }
}
