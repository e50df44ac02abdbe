using System;
using System.ComponentModel;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// The type description provider of the built-in activities: describes T by reflection (the
	/// provider of object, so this attribute-declared provider is not asked again for T) and
	/// creates new instances with T's parameterless constructor.
	/// </summary>
	public class DefaultActivityTypeDescriptionProvider<T> : TypeDescriptionProvider where T : Activity, new()
	{
		public DefaultActivityTypeDescriptionProvider()
			: base(TypeDescriptor.GetProvider(typeof(object)))
		{
		}

		public DefaultActivityTypeDescriptionProvider(TypeDescriptionProvider parent)
			: base(parent)
		{
		}

		public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
		{
			if (objectType == typeof(T) && (args == null || args.Length == 0))
				return new T();
			return base.CreateInstance(provider, objectType, argTypes, args);
		}
	}
}
