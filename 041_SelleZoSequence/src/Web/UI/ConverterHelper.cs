using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	internal sealed class ConverterHelper
	{
		#region Static Methods

		/// <summary>
		/// Returns the converter unchanged when it already implements T; otherwise treats a string
		/// as a type name and creates an instance.
		/// </summary>
		internal static IValueConverter GetValueConverter(Object converter, Control control)
		{
			return GetConverter<IValueConverter>(converter, control);
		}

		internal static IMultiValueConverter GetMultiValueConverter(Object converter, Control control)
		{
			return GetConverter<IMultiValueConverter>(converter, control);
		}

		#endregion

		#region Private Static Methods

		private static T GetConverter<T>(Object converter, Control control)
		{
			if (converter is T)
				return (T) converter;

			String typeName = converter as String;
			if (!String.IsNullOrEmpty(typeName))
			{
				Type type = null;

				// A name without a comma carries no assembly, so the template control's assembly
				// is searched first and then this assembly, case-insensitively and without
				// throwing.
				if (typeName.IndexOf(',') == -1)
				{
					if (control.TemplateControl != null)
						type = control.TemplateControl.GetType().Assembly.GetType(typeName, false, true);
					if (type == null)
						type = typeof(ConverterHelper).Assembly.GetType(typeName, false, true);
				}

				// Last resort; throwOnError is true, so a name that cannot be resolved throws
				// here.
				if (type == null)
					type = Type.GetType(typeName, true);

				// The type needs a public parameterless constructor, and the cast throws if it
				// does not implement T.
				return (T) Activator.CreateInstance(type);
			}

			// Null, an empty string or any other object gives the default, which is null for these
			// interface types.
			return default(T);
		}

		#endregion
	}
}
