/*
 * Message priority levels; Normal is 0 and therefore the default value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public enum MessageImportance
	{
		Normal,
		High
	}
}
