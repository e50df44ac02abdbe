/*
 * Groups a serializer, a data protector and an encoder as settable properties, with no logic of
 * its own.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class SecurityDataFormat : ISecurityDataFormat
	{
		public ISerializer Serializer
		{
			get;
			set;
		}

		public IDataProtector DataProtector
		{
			get;
			set;
		}

		public IEncoder DataEncoder
		{
			get;
			set;
		}
	}
}
