/*
 * Hands out IDs "1", "2", "3" and so on as invariant-culture strings from a counter; Reset makes
 * the next ID "1" again.
 */
using System.Globalization;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class DesignTimeIdGenerator
	{
		private ulong lastId;

		internal DesignTimeIdGenerator()
		{
			lastId = 0;
		}

		internal string NextId()
		{
			lastId++;
			return lastId.ToString(CultureInfo.InvariantCulture);
		}

		internal void Reset()
		{
			lastId = 0;
		}
	}
}
