using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// The exceptions of the dynamic proxy runtime, its providers, factories and builders.
	/// </summary>
	internal static partial class ThrowUtil
	{
		internal static Exception DynamicProxyProviderDoesNotExist(string providerName)
		{
			return new InvalidOperationException("The dynamic proxy factory provider '" + providerName + "' is not registered in the dynamic proxy runtime.");
		}

		internal static Exception DynamicProxyProviderAlreadyRegistered(string providerName)
		{
			return new InvalidOperationException("A dynamic proxy factory provider named '" + providerName + "' is already registered.");
		}

		internal static Exception DynamicProxyProviderTypeInvalid(Type providerType)
		{
			return new ArgumentException("The type '" + providerType.FullName + "' does not implement IDynamicProxyFactoryProvider.", "providerType");
		}

		internal static Exception DynamicProxyProviderEntryInvalid(string entry)
		{
			return new System.Configuration.ConfigurationErrorsException("The dynamic proxy provider entry '" + entry + "' must read 'name=type'.");
		}

		internal static Exception DynamicProxyTypeDoesNotExist(string typeName)
		{
			return new ArgumentException("The proxy type '" + typeName + "' does not exist in the dynamic proxy factory.", "typeName");
		}

		internal static Exception DynamicProxyMethodDoesNotExist(Type type, string methodSignature)
		{
			return new ArgumentException("The proxy type '" + type.FullName + "' has no proxy method '" + methodSignature + "'.", "methodSignature");
		}

		internal static Exception DynamicProxyFactoryReflectorRequired(Type factoryType)
		{
			return new NotSupportedException("The dynamic proxy factory '" + factoryType.FullName + "' creates no reflector from a type resolver.");
		}

		internal static Exception DynamicProxyFactoryBuildFailed(string name, string errors)
		{
			return new InvalidOperationException("The dynamic proxy factory '" + name + "' could not be built:" + Environment.NewLine + errors);
		}
	}
}
