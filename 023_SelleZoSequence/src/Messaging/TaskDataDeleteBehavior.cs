/*
 * Int-backed task data handling, where Keep is 0 and therefore the default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public enum TaskDataDeleteBehavior
    {
        Keep = 0,
        Delete = 1,
		UserDefined = 2
    }

}
