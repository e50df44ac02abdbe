namespace SelleZo.Sequence.WindowsServices
{
	/// <summary>
	/// Marks a custom service event handler; the services' serviceEvents configuration accepts
	/// only types that implement it, and the event interfaces of both services derive from it.
	/// </summary>
	public interface IEvent
	{
	}
}
