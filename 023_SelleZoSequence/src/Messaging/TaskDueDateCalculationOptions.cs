/*
 * Byte-backed base date for due dates; task instance creation, at 0, is the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public enum TaskDueDateCalculationOptions : byte
    {
        FromTaskInstanceCreationDate = 0,
        FromActivityInstanceCreationDate = 1,
    }
}
