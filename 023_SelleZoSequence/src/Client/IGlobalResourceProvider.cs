namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// The host's texts (notices, button captions) by resource name.
	/// </summary>
	public interface IGlobalResourceProvider
	{
		string GetResourceString(string name);
	}
}
