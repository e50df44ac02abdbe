/*
 * Defines task reminder delivery flags, reminder lifecycle statuses and a time unit enumeration
 * for messaging.
 */
using System;

namespace SelleZo.Sequence.Messaging
{
	[Flags]
	public enum TaskReminderMode : byte
	{
		Silent = 0x00,
		Inbox = 0x01,
		Email = 0x02,
		/// <summary>
		/// Equals Inbox | Email, that is 0x01 | 0x02 = 0x03.
		/// </summary>
		InboxAndEmail = 0x03
	}

	public enum TaskReminderStatus : byte
	{
		Pending,
		Activated,
		Ignored,
		Created,
		Deleted
	}

	public enum TimeUnit : int
	{
		Day,
		Week,
		Month,
		Year,
		Hour,
		Minute
	}
}
