// Stand-in for ERPConnect's query range options (see R3Connection.cs), named as part 074 stores them.
namespace ERPConnect.Queries
{
	public enum RangeOption
	{
		Equals,
		NotEquals,
		LessThan,
		GreaterThan,
		LessThanOrEqualTo,
		GreaterThanOrEqualTo,
		Between,
		NotBetween,
		MatchesPattern
	}
}
