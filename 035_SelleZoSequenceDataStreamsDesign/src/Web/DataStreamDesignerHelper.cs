using System;
using System.Reflection;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	/// <summary>
	/// Attribute lookups over a type, its bases and optionally its interfaces.
	/// </summary>
	internal static class DataStreamDesignerHelper
	{
	    internal static T GetCustomAttribute<T>(Type type, bool includeInterfaces) where T : Attribute
	    {
	        // Find the attribute defined on Type or its base types.
	        object[] attributes = type.GetCustomAttributes(typeof (T), true);
	        if (attributes.Length > 0)
	        {
				// With several matches, the first one returned by reflection wins.
				return (T)attributes[0];
	        }

	        // Search the interfaces when requested.
	        if (includeInterfaces)
	        {
	            // Interface order is not guaranteed by reflection, so which interface supplies the
	            // attribute may vary.
	            foreach (Type interfaceType in type.GetInterfaces())
	            {
	                attributes = interfaceType.GetCustomAttributes(typeof (T), true);
	                if (attributes.Length > 0)
	                {
	                    return (T)attributes[0];
	                }
	            }
	        }

			// Return null if attribute not defined.
	        return default(T);
	    }
	}
}
