using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Defines a collection of <see cref="IWorkflowElementExtension"/>.
	/// </summary>
	public sealed class WorkflowElementExtensionCollection
		: IWorkflowElementExtensionCollection
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowElementExtensionCollection"/> class.
		/// </summary>
		public WorkflowElementExtensionCollection(IExtensibleWorkflowElement owner)
		{
			Guard.ArgumentNotNull("owner", owner);

			this.owner = owner;
			this.items = new List<IWorkflowElementExtension>();

			// Add, Remove, Clear, Contains and Count lock on this object, but the Find methods
			// read without taking the lock.
			syncRoot = new object();
		}

		#endregion

		#region Methods

		object syncRoot;
		IExtensibleWorkflowElement owner;
		List<IWorkflowElementExtension> items;

		/// <summary>
		/// Searches for the first <see cref="IWorkflowElementExtension"/> defined explicitly as the specified type.
		/// </summary>
		/// <typeparam name="T">The specified type of the extension.</typeparam>
		/// <returns>The first extension of the specified type or default(<i>T</i>) if there's no extension of such type.</returns>
		public T Find<T>() where T : IWorkflowElementExtension
		{
			for (int i = 0; i < items.Count; i++)
			{
				IWorkflowElementExtension item = items[i];
				
				// This returns the first match in insertion order, so an extension added earlier
				// hides later ones of the same type.
				if (item is T)
					return (T)item;
			}

			return default(T);
		}

		/// <summary>
		/// Searches for the first <see cref="IWorkflowElementExtension"/> with the specified name.
		/// </summary>
		/// <param name="name">The name to seach, using a ordinal case-insensitive comparison.</param>
		/// <returns>The first extension with the given name or null if not found.</returns>
		public IWorkflowElementExtension Find(string name)
		{
			for (int i = 0; i < items.Count; i++)
			{
				IWorkflowElementExtension item = items[i];

				// When several extensions share a name, the first one wins. A null name matches
				// only an extension whose name is null.
				if (string.Compare(item.Name, name, System.StringComparison.OrdinalIgnoreCase) == 0)
					return item;
			}

			return null;
		}

		/// <summary>
		/// Retrieves all the <see cref="IWorkflowElementExtension"/>s that are defined explicitly as the specified type.
		/// </summary>
		/// <typeparam name="T">The specified type of the extensions.</typeparam>
		/// <returns>An enumerable containing the type filtered extensions.</returns>
		public IEnumerable<T> FindAll<T>() where T : IWorkflowElementExtension
		{
			List<T> result = new List<T>();

			for (int i = 0; i < items.Count; i++)
			{
				IWorkflowElementExtension item = items[i];
				if (item is T)
				{
					result.Add((T)item);
				}
			}

			return result;
		}

		#endregion

		#region IWorkflowElementExtensionCollection Members

		/// <summary>
		/// Adds an extensions to the current collection.
		/// </summary>
		/// <param name="item">The extension to be added.</param>
		public void Add(IWorkflowElementExtension item)
		{
			Guard.ArgumentNotNull("item", item);

			lock (syncRoot)
			{
				// The extension is attached before it is stored. If Attach throws, the item is not
				// added.
				item.Attach(this.owner);
				items.Add(item);
			}
		}

		/// <summary>
		/// Removes all extensions from the current collection.
		/// </summary>
		public void Clear()
		{
			lock(syncRoot)
			{
				foreach (var item in this.items)
				{
					item.Detach();
				}
				this.items.Clear();
			}
		}

		/// <summary>
		/// Indicates if a given extension is contained in the collection.
		/// </summary>
		/// <param name="item">The extension to search.</param>
		/// <returns>True if the extension is contained in the collection.; false otherwise.</returns>
		/// <remarks>It does not provide search by reference. Two extensions would be considered the same if the comparer consider them the equals.</remarks>
		public bool Contains(IWorkflowElementExtension item)
		{
			lock (syncRoot)
			{
				return this.items.Contains(item);
			}
		}

		/// <summary>
		/// Copies the current collection to a given array at the specified index.
		/// </summary>
		/// <param name="array">The array where the copy is written.</param>
		/// <param name="arrayIndex">The index where the copy begins to write at the array.</param>
		public void CopyTo(IWorkflowElementExtension[] array, int arrayIndex)
		{
			lock (syncRoot)
			{
				this.items.CopyTo(array, arrayIndex);
			}
		}

		/// <summary>
		/// Gets the extension count.
		/// </summary>
		public int Count
		{
			get
			{
				lock (syncRoot)
				{
					return this.items.Count;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating if the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Removes a given extension from the collection.
		/// </summary>
		/// <param name="item">The extension to remove.</param>
		/// <returns>True if the extension was successfully removed.; false otherwise.</returns>
		/// <remarks>To find the extension to remove it uses the <i>Object.Equals</i> method.</remarks>
		public bool Remove(IWorkflowElementExtension item)
		{
			lock (syncRoot)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (object.Equals(items[i], item))
					{
						// The extension is detached before it leaves the list, so OnDetached still
						// runs while it is a member.
						items[i].Detach();
						items.RemoveAt(i);
						return true;
					}
				}
			}
			

			return false;
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		/// <filterpriority>1</filterpriority>
		public IEnumerator<IWorkflowElementExtension> GetEnumerator()
		{
			lock (syncRoot)
			{
				// The lock covers only the creation of the enumerator. Changing the collection
				// while it is being enumerated makes List throw.
				return this.items.GetEnumerator();
			}
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
