#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Utility;

#endregion
namespace SelleZo.Sequence.Data
{
	[Serializable]
	public sealed class DbDataSourceParameterCollection : WorkflowElementCollection<DbDataSourceParameter>, IDataParameterCollection
	{
		#region Constructor(s)
		public DbDataSourceParameterCollection(string qualifiedName, DbDataSourceDefinition owner)
			: base(qualifiedName, owner)
		{
		}

		internal DbDataSourceParameterCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region Object Model
		/// <summary>
		/// The collection starts empty; parameters exist only through Add.
		/// </summary>
		protected override System.Collections.Generic.ICollection<DbDataSourceParameter> LoadPersistedItems()
		{
			return new System.Collections.Generic.List<DbDataSourceParameter>();
		}

		/// <summary>
		/// The items as the List every loader of this collection creates; the members below search and index it.
		/// </summary>
		private new System.Collections.Generic.List<DbDataSourceParameter> Items
		{
			get { return (System.Collections.Generic.List<DbDataSourceParameter>)base.Items; }
		}

		/// <summary>
		/// Throws a NullReferenceException if any stored parameter has a null ParameterName.
		/// </summary>
		public bool Contains(string parameterName)
		{
			if (Items.FindIndex(p => p.ParameterName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase)) != -1)
				return true;
			return false;
		}

		public int IndexOf(string parameterName)
		{
			return Items.FindIndex(p => p.ParameterName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Returns the index of the first equal item, which can differ from the position just added
		/// if an equal item already exists.
		/// </summary>
		public int Add(object value)
		{
			base.Add((DbDataSourceParameter)value);
			return this.Items.IndexOf((DbDataSourceParameter)value);
		}

		public void RemoveAt(string parameterName)
		{
			// When no parameter matches, Remove is called with null, which removes nothing.
			this.Items.Remove(this.Items.Where(p => p.ParameterName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault());
		}

		[DataMember]
		object IDataParameterCollection.this[string parameterName]
		{
			get
			{
				return this[parameterName];
			}
			set
			{
				// Ensures the cast on the next line succeeds before the item is replaced.
				Guard.ArgumentIsOfType("value", typeof(DbDataSourceParameter), value);
				this[parameterName] = (DbDataSourceParameter)value;
			}
		}

		[DataMember]
		public DbDataSourceParameter this[string parameterName]
		{
			get
			{
				DbDataSourceParameter result = null;
				result = Items.Find(p => p.ParameterName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
				if (result != null)
					return result;

				// A missing name throws IndexOutOfRangeException rather than returning null.
				throw ThrowUtil.IndexOutOfRangeException(Rs.ExDbDataSourceParamCollectionIndex);
			}
			set
			{
				int foundIndex = -1;
				foundIndex = Items.FindIndex(p => p.ParameterName.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
				// The setter only replaces an existing parameter and never adds one.
				if (foundIndex == -1)
				{
					throw ThrowUtil.IndexOutOfRangeException(Rs.ExDbDataSourceParamCollectionIndex);
				}
				Items[foundIndex] = value;
			}
		}
		#endregion Object Model

		#region Members Hidden
		public new int IndexOf(DbDataSourceParameter item)
		{
			return ((System.Collections.Generic.IList<DbDataSourceParameter>)Items).IndexOf(item);
		}

		public new void Insert(int index, DbDataSourceParameter item)
		{
			// Justification= "Is not supported since item is fixed for a parameter and can not be inserted at the middle of the loaded collection."
			throw ThrowUtil.NotSupportedException();
		}

		/// <summary>
		/// Goes through Remove so that base collection handling runs; an invalid index throws
		/// before anything is removed.
		/// </summary>
		public void RemoveAt(int index)
		{
			DbDataSourceParameter itemToRemove = Items[index];
			Remove(itemToRemove);
		}
		#endregion

		#region ICollection Interface
		void System.Collections.ICollection.CopyTo(Array array, int arrayIndex)
		{
			// Only a DbDataSourceParameter[] array is accepted; any other array type fails the
			// cast.
			this.Items.CopyTo((DbDataSourceParameter[])array, arrayIndex);
		}
		#endregion

		#region IIList Interface
		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.IList"/> contains a specific value.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>
		/// <see langword="true"/> if the <see cref="T:System.Object"/> is found in the <see cref="T:System.Collections.IList"/>; otherwise, <see langword="false"/>.
		/// </returns>
		bool System.Collections.IList.Contains(object value)
		{
			// A value of another type becomes null, so the lookup reports false or -1 instead of
			// throwing.
			DbDataSourceParameter item = value as DbDataSourceParameter;
			return Items.Contains(item);
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="T:System.Collections.IList"/>.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>
		/// The index of <paramref name="value"/> if found in the list; otherwise, -1.
		/// </returns>
		int System.Collections.IList.IndexOf(object value)
		{
			DbDataSourceParameter item = value as DbDataSourceParameter;
			return this.Items.IndexOf(item);
		}

		/// <summary>
		/// Inserting is not supported; use add instead.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
		/// <param name="value">The <see cref="T:System.Object"/> to insert into the <see cref="T:System.Collections.IList"/>.</param>
		void System.Collections.IList.Insert(int index, object value)
		{
			// Parameters can only be appended through Add.
			throw ThrowUtil.NotSupportedException("WorkflowElementCollection does not allow Insert. Use add instead.");
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> has a fixed size.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Collections.IList"/> has a fixed size; otherwise, false.
		/// </returns>
		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.IList"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.Object"/> to remove from the <see cref="T:System.Collections.IList"/>.</param>
		void System.Collections.IList.Remove(object value)
		{
			DbDataSourceParameter item = value as DbDataSourceParameter;
			this.Items.Remove(item);
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Object"/> at the specified index.
		/// </summary>
		object System.Collections.IList.this[int index]
		{
			get
			{
				return Items[index];
			}
			set
			{
				Items[index] = (DbDataSourceParameter)value;
			}
		}
		#endregion IIList Interface

		#region ICollection Interface

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe).
		/// </summary>
		/// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe); otherwise, false.
		/// </returns>
		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
		/// </summary>
		/// <returns>An <see cref="T:System.Object"/> that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
		/// </returns>
		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				// Returns null, so callers cannot lock on SyncRoot.
				return null;
			}
		}
		#endregion ICollection Interface


	}
}
