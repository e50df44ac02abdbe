using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>
	/// DueDate is 0, so it is the default.
	/// </summary>
	public enum TaskReminderCalculationOptions : byte
    {
        DueDate = 0,
        ActivityCreation = 1,
        Explicit = 2,
    }
}
