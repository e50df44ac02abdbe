/*
 * Binding extension for web service consumer proxies. It offers no instance provider and builds
 * type descriptors with a class loaded by name from a design assembly. The call to that class's
 * constructor is compiled once into a delegate and kept in a static field, so later calls skip the
 * reflection.
 */
using SelleZo.Sequence.Dynamic;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Web.Services
{
	internal sealed class WebServiceConsumerBindingExtension : BindingExtension
	{
		#region Constructors

		internal WebServiceConsumerBindingExtension()
		{
		}

		#endregion // Constructors

		#region BindingExtension Members

		public override IDynamicProxyInstanceProvider GetInstanceProvider(BindingContext context)
		{
			return null;
		}

		#region GetBindingTypeDescriptor

		private static object lockObj = new object();

		private static Func<TypeTypeBinding, ICustomTypeDescriptor> bindingTypeDescriptorCreator;
		
		public override ICustomTypeDescriptor GetBindingTypeDescriptor(TypeTypeBinding proxyBinding)
		{
			// ReSharper disable ConditionIsAlwaysTrueOrFalse
			if (WebServiceConsumerBindingExtension.bindingTypeDescriptorCreator == null)
			{
				// The outer test avoids the lock once the delegate exists. The inner test stops
				// two threads that both saw null from compiling it twice.
				lock (lockObj)
				{
					if (WebServiceConsumerBindingExtension.bindingTypeDescriptorCreator == null)
					{
						// Passing true makes GetType throw when the type cannot be loaded. The
						// field then stays null, and the next call tries again.
						Type type = Type.GetType("SelleZo.Sequence.Dynamic.ComponentModel.WebServiceConsumerBindingTypeDescriptor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", true);
						var proxyBindingParameter = Expression.Parameter(typeof(TypeTypeBinding), "proxyBinding");
// Compiles proxyBinding => new T(proxyBinding). T needs a public constructor that takes exactly
// one TypeTypeBinding.
WebServiceConsumerBindingExtension.bindingTypeDescriptorCreator = Expression.Lambda<Func<TypeTypeBinding, ICustomTypeDescriptor>>(Expression.New(type.GetConstructor(new Type[] { typeof(TypeTypeBinding) }), proxyBindingParameter), proxyBindingParameter).Compile();
					}
				}
			}
			// ReSharper restore ConditionIsAlwaysTrueOrFalse
			return bindingTypeDescriptorCreator(proxyBinding);
		}

		#endregion // GetBindingTypeDescriptor

		#endregion // BindingExtension Members
	}
}
