namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Marks an object a proxy carries in its Extensions to change how calls are bound.
	/// </summary>
	public interface IDynamicProxyExtension
	{
	}
}
