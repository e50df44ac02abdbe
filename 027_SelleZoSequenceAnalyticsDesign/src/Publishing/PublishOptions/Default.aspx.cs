namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions
{
	using System;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Deployment;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using System.Collections.Generic;

	public class VisualPublishOptions : IList<VisualPublishOption>
	{
		private List<VisualPublishOption> visualOptins;

		public VisualPublishOptions() 
		{
			this.visualOptins = new List<VisualPublishOption>();
		}

		#region IList<VisualPublishOption> Members

		public int IndexOf(VisualPublishOption item)
		{
			return visualOptins.IndexOf(item);
		}

		public void Insert(int index, VisualPublishOption item)
		{
			visualOptins.Insert(index, item);
		}

		
		public void RemoveAt(int index)
		{
			visualOptins.RemoveAt(index);
		}

		public VisualPublishOption this[int index]
		{
			get
			{
				return visualOptins[index];
			}

			set
			{
				visualOptins[index] = value;
			}
		}

		#endregion

		#region ICollection<VisualPublishOption> Members

		public void Add(VisualPublishOption item)
		{
			visualOptins.Add(item);
		}

		public void Clear()
		{
			visualOptins.Clear();
		}

		public bool Contains(VisualPublishOption item)
		{
			return visualOptins.Contains(item);
		}

		public void CopyTo(VisualPublishOption[] array, int arrayIndex)
		{
			visualOptins.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return visualOptins.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(VisualPublishOption item)
		{
			return visualOptins.Remove(item);
		}

		#endregion

		#region IEnumerable<VisualPublishOption> Members

		public IEnumerator<VisualPublishOption> GetEnumerator()
		{
			return visualOptins.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

	}
}
