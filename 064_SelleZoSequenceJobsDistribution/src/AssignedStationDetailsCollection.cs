/*
 * Holds a read-only list of assigned-station entries that serializes as a collection data
 * contract.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[CollectionDataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	public sealed class AssignedStationDetailsCollection : ReadOnlyCollection<AssignedStationDetails>
	{
		private AssignedStationDetailsCollection() :
			base(new List<AssignedStationDetails>())
		{ }

		/// <summary>
		/// ToList copies the sequence, so later changes to the source are not seen here. A null
		/// list throws from ToList.
		/// </summary>
		public AssignedStationDetailsCollection(IEnumerable<AssignedStationDetails> list) :
			base(list.ToList())
		{ }
	}
}
