/*
 * Declares two byte-backed enums: a property kind and a service lifecycle state.
 */
namespace SelleZo.Sequence.Administration.ActiveDirectory
{
	public enum PropertyType : byte
	{
        User,
        Organization
	}

	public enum ServiceState : byte {	
		Stopped  = 0,
		Running = 1,
		Failed = 2,
		Completed = 3
	}
}
