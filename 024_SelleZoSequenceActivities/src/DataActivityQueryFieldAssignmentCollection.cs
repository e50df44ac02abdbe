/*
 * Holds a data manipulation activity's field assignments as a workflow element collection, bound
 * to its owning activity under a qualified name. The private serialization constructor lets the
 * collection be restored from a SerializationInfo stream.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents a collection of database query field assignment.
	/// </summary>
	[Serializable]
	public class DataActivityQueryFieldAssignmentCollection : SelleZo.Sequence.WorkflowElementCollection<DataActivityQueryFieldAssignment>
	{
		public DataActivityQueryFieldAssignmentCollection(string qualifiedName, DataManipulationActivity owner)
			: base(qualifiedName, owner)
		{
		}

		private DataActivityQueryFieldAssignmentCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

}
