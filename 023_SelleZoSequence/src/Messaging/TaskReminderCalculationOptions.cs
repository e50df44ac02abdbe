using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>
	/// BeforeDueDate is 0, so it is the default.
	/// </summary>
	public enum TaskReminderCalculationOptions : byte
    {
        BeforeDueDate = 0,
        AfterActivityCreation = 1,
        SpecificDate = 2,
    }
}
