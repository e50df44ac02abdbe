/*
 * Lists the two entity query cache expiration modes, absolute and sliding.
 */
namespace SelleZo.Sequence.Data.Modeling;

public enum EntityQueryCacheExpirationMode
{
	Absolute,
	Sliding
}
