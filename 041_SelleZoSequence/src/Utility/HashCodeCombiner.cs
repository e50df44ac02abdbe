namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Folds a sequence of values into one 32-bit hash; the order of the values matters.
	/// </summary>
	internal sealed class HashCodeCombiner
	{
		private long combinedHash = 5381;

		internal int CombinedHash32
		{
			get { return this.combinedHash.GetHashCode(); }
		}

		internal void AddInt(int value)
		{
			this.combinedHash = ((this.combinedHash << 5) + this.combinedHash) ^ value;
		}

		/// <summary>
		/// Null adds nothing.
		/// </summary>
		internal void AddObject(object value)
		{
			if (value != null)
				AddInt(value.GetHashCode());
		}
	}
}
