using System;

namespace SelleZo.Sequence.Web.Services
{
	/// <summary>
	/// Who may call a web service listener: in-process proxies, callers on this machine, or any
	/// caller over the network.
	/// </summary>
	[Flags]
	[Serializable]
	public enum WebServiceListenerAccessFlags : byte
	{
		None = 0,
		InProcess = 1,
		LocalServer = 2,
		RemoteServer = 4
	}
}
