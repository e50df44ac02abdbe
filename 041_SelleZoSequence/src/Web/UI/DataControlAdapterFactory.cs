/*
 * Builds adapters of type T for controls. The subclass's GetAdapterType names the adapter type for
 * a control type, and GetFactory compiles a call to that type's constructor into a delegate cached
 * per control type. Control types with no adapter type get CreateNullInstance, which is also
 * cached. For those types CreateInstance returns default(T) and CanCreateInstance returns false.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Represents factory for data control adapters.
	/// </summary>
	/// <typeparam name="T">The type of the adapter which is to be created.</typeparam>
	internal abstract class DataControlAdapterFactory<T>
	{
		private Hashtable cache;

		protected DataControlAdapterFactory()
		{
			// Cache of factory delegates keyed by control type, wrapped by Hashtable.Synchronized
			// so writes from several threads are serialized.
			this.cache = Hashtable.Synchronized( new Hashtable() );
		}

		protected abstract Type GetAdapterType( Type controlType );

		internal T CreateInstance( Control control )
		{
			Guard.ArgumentNotNull( "control", control );

			Type controlType = control.GetType();
			DataControlAdapterFactoryDelegate factory = GetFactory( control.GetType() );

			return factory( control );
		}

		internal bool CanCreateInstance( Type controlType )
		{
			Guard.ArgumentNotNull( "controlType", controlType );

			// A new delegate for the static CreateNullInstance compares equal to the cached one,
			// since delegate equality checks both method and target.
			return GetFactory( controlType ) != new DataControlAdapterFactoryDelegate( CreateNullInstance );
		}

		private DataControlAdapterFactoryDelegate GetFactory( Type controlType )
		{
			DataControlAdapterFactoryDelegate factory = (DataControlAdapterFactoryDelegate)this.cache[controlType];
			if (factory == null)
			{
				Type adapterType = GetAdapterType( controlType );
				if (adapterType == null)
				{
				factory = CreateNullInstance;
				}
				else
				{
					factory = GenerateFactory(adapterType,controlType);
				}

				this.cache[controlType] = factory;
			}
			return factory;
		}

		private static DataControlAdapterFactoryDelegate GenerateFactory( Type adapterType, Type controlType )
		{
			Type controlParameterType;
			ConstructorInfo adapterConstructor = GetAdapterApplicableConstructor( adapterType, controlType, out controlParameterType );
			if (adapterConstructor == null)
			{
				// Thrown when the adapter type has no public constructor with exactly one
				// parameter that accepts the control type; because this happens before the cache
				// write, nothing is cached for that control type.
				throw ThrowUtilEx.WebDataControlAdapterFactoryNoApplicableConstructor( adapterType, controlType );
			}

			ParameterExpression controlParameter = Expression.Parameter( typeof( Control ), "" );
			Expression controlParameterConvert = controlParameter;
			if (controlParameterType != typeof( Control ))
			{
				// Example: for a TextBox and a constructor taking WebControl, the compiled lambda
				// is c => new Adapter((WebControl)c); a Control parameter gets no cast.
				controlParameterConvert = Expression.Convert( controlParameter, controlParameterType );
			}
			return Expression.Lambda<DataControlAdapterFactoryDelegate>(
				   Expression.New( adapterConstructor, controlParameterConvert ), controlParameter ).Compile();
		}

		private static ConstructorInfo GetAdapterApplicableConstructor( Type adapterType, Type controlType, out Type controlParameterType )
		{
			controlParameterType = null;
			foreach (ConstructorInfo info in adapterType.GetConstructors())
			{
				ParameterInfo[] paramInfos = info.GetParameters();
	
				if ((paramInfos.Length == 1) && paramInfos[0].ParameterType.IsAssignableFrom( controlType ))
				{
					controlParameterType = paramInfos[0].ParameterType;
					return info;
				}
			}

			return null;
		}

		private static T CreateNullInstance( Control control )
		{
			return default( T );
		}

		private delegate T DataControlAdapterFactoryDelegate(Control control);
	}
}
