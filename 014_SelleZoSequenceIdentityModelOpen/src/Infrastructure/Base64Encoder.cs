/*
 * Converts strings to and from Base64 over their UTF-16 little-endian bytes (Encoding.Unicode), so
 * each character takes two bytes before encoding.
 */
using System;
using System.Text;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class Base64Encoder : IEncoder
	{
		public string Encode( string stringToEncode )
		{
			return Convert.ToBase64String( Encoding.Unicode.GetBytes( stringToEncode ) );
		}

		public string Decode( string stringToDecode )
		{
			var bytes = Convert.FromBase64String( stringToDecode );
			return Encoding.Unicode.GetString( bytes );
		}
	}
}
