/*
 * Three connection kinds, numbered 0 to 2 in declaration order.
 */
namespace SelleZo.Sequence.SAPConnector.Models
{
	enum ConnectionType
	{
		SingleApplicationServer,
		LoadBalancing,
		HTTPUrl
	}
}
