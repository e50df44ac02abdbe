/*
 * Adds a typed GetService that casts the lookup result; an unregistered value type T throws when
 * null is unboxed.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public static class IServiceProviderExtensions
	{
		public static T GetService<T>( this IServiceProvider serviceProvider )
		{
			return (T)serviceProvider.GetService( typeof( T ) );
		}
	}
}
