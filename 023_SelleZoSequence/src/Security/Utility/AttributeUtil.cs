using System;

namespace SelleZo.Sequence.Security.Utility
{
	internal static class AttributeUtil
	{
		internal static T GetAttribute<T>(Type type, bool inherit) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(type, typeof(T), inherit);
		}
	}
}
