namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions
{
	using System;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Deployment;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using System.Collections.Generic;

	/// <summary>
	/// A list of VisualPublishOption that forwards every IList, ICollection and IEnumerable member
	/// to a private List. Indexing, insertion, removal and enumeration therefore behave as
	/// List&lt;T&gt; does, including its exceptions for out-of-range indexes. Equality checks in
	/// IndexOf, Contains and Remove use the item's default equality.
	/// </summary>
	public class VisualPublishOptions : IList<VisualPublishOption>
	{
		/// <summary>
		/// Created in the constructor and never reassigned, so it is never null.
		/// </summary>
		private List<VisualPublishOption> visualOptions;

		public VisualPublishOptions() 
		{
			this.visualOptions = new List<VisualPublishOption>();
		}

		#region IList<VisualPublishOption> Members

		public int IndexOf(VisualPublishOption item)
		{
			return visualOptions.IndexOf(item);
		}

		public void Insert(int index, VisualPublishOption item)
		{
			visualOptions.Insert(index, item);
		}

		
		public void RemoveAt(int index)
		{
			visualOptions.RemoveAt(index);
		}

		public VisualPublishOption this[int index]
		{
			get
			{
				return visualOptions[index];
			}

			set
			{
				visualOptions[index] = value;
			}
		}

		#endregion

		#region ICollection<VisualPublishOption> Members

		public void Add(VisualPublishOption item)
		{
			visualOptions.Add(item);
		}

		public void Clear()
		{
			visualOptions.Clear();
		}

		public bool Contains(VisualPublishOption item)
		{
			return visualOptions.Contains(item);
		}

		public void CopyTo(VisualPublishOption[] array, int arrayIndex)
		{
			visualOptions.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return visualOptions.Count; }
		}

		/// <summary>
		/// Always false, since every mutating member forwards to the inner list.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(VisualPublishOption item)
		{
			return visualOptions.Remove(item);
		}

		#endregion

		#region IEnumerable<VisualPublishOption> Members

		/// <summary>
		/// Returns the inner list's enumerator, which throws if the list is changed during
		/// enumeration.
		/// </summary>
		public IEnumerator<VisualPublishOption> GetEnumerator()
		{
			return visualOptions.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// The non-generic enumerator reuses the generic one, so both see the same sequence.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

	}
}
