namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Options of a validation run. IsRecursive makes validators descend into the validatable
	/// values of the members they check.
	/// </summary>
	public sealed class ValidationOptions
	{
		public ValidationOptions()
		{
			IsRecursive = true;
		}

		public bool IsRecursive { get; set; }
	}
}
