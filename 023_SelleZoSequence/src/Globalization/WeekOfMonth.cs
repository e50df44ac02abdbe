/*
 * Ordinal weeks numbered from 1, with Last taking the value 5.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Globalization
{
	public enum WeekOfMonth
	{
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Last = 5
	}
}
