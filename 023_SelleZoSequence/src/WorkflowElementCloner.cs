/*
 * Copies a WorkflowElement in memory by serializing with BinaryFormatter under a Clone streaming
 * context and deserializing again. In the shallow path, CloneBag builds a new bag of the root
 * bag's type. That bag holds only values that are not persisted bags, elements or element
 * collections, and is then round-tripped. Clone then creates an element of the root's runtime
 * type, copies the owner flag, initializes it with that bag and rebuilds parent-child links. The
 * deep path round-trips the root itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SelleZo.Sequence
{
	
	sealed class WorkflowElementCloner
	{
		#region Fields

		readonly WorkflowElement root;

		#endregion

		#region Constructors

		public WorkflowElementCloner(WorkflowElement root)
		{
			this.root = root;
		}

		#endregion

		#region Properties

		internal WorkflowElement Root
		{
			get { return this.root; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// False gives the bag-only copy; true gives a copy of the whole serializable graph
		/// reachable from the root.
		/// </summary>
		internal WorkflowElement Clone(bool deep)
		{
			if (!deep)
				return Clone();

			return CloneGraph();
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		WorkflowElement Clone()
		{
			var clonedBag = CloneBag();

			// This overload needs a public parameterless constructor on the root's runtime type.
			var clone = (WorkflowElement) Activator.CreateInstance(this.root.GetType());
			if (this.root.IsOwner)
				clone.SetAsOwner();

			clone.Init(clonedBag);
			clone.FixUpParentChildRelationship();

			return clone;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal Internal.IPropertyBag CloneBag()
		{
			using (var buffer = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone);

				// Passing true lets a non-public parameterless constructor of the bag type be
				// used.
				var newBag = (Internal.IPropertyBag)Activator.CreateInstance(this.root.PropertyBag.GetType(), true);
				foreach (string getter in this.root.PropertyBag.PropertyGetters)
				{
					object v = this.root.PropertyBag.Get(getter);
					// Nested persisted values are skipped, so the shallow copy carries none of the
					// root's child elements or collections.
					if (!(v is Internal.IPersistedPropertyBag || v is Internal.IPersistedWorkflowElement || v is Internal.IPersistedWorkflowElementCollection))
					{
						newBag.Set(getter, v);
					}
				}

				if (newBag is Internal.IPersistedPropertyBag)
					((Internal.IPersistedPropertyBag)newBag).Key = ((Internal.IPersistedPropertyBag)this.root.PropertyBag).Key;

				formatter.Serialize(buffer, newBag);

				buffer.Flush();
				// Rewinds the stream so deserialization reads from the start of what was just
				// written.
				buffer.Position = 0;

				return (Internal.IPropertyBag) formatter.Deserialize(buffer);
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		WorkflowElement CloneGraph()
		{
			using (var buffer = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone);

				formatter.Serialize(buffer, this.root);

				buffer.Flush();
				buffer.Position = 0;

				return (WorkflowElement) formatter.Deserialize(buffer);
			}
		}

		#endregion
	}
}
