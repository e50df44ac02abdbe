/*
 * Marked Obsolete, so any reference to these queue modes draws a build warning.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	[Obsolete]
	public enum QueueType: byte
	{
		None,
		Broadcast,
		LoadBalancing
	}
}
