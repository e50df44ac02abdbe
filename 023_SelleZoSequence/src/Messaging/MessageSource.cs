/*
 * Byte-backed origin of a message: System is 0, User 1 and Undefined 2.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public enum MessageSource : byte
	{
		System,
		User,
		Undefined
	}
}
