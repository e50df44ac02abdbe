namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// An object that a proxy calls through an invocation handler it can be given (a listener's
	/// service object, whose calls are handed to the workflow).
	/// </summary>
	public interface IDynamicProxyInstance
	{
		IDynamicProxyInvocationHandler InvocationHandler { get; set; }
	}
}
