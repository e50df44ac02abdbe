/*
 * Implements ISerializer with Newtonsoft.Json's JsonConvert, using its default settings in both
 * directions.
 */
using Newtonsoft.Json;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	class JsonSerializer : ISerializer
	{
		public T Deserialize<T>( string data )
		{
			return JsonConvert.DeserializeObject<T>( data );
		}

		public string Serialize( object data )
		{
			return JsonConvert.SerializeObject( data );
		}
	}
}
