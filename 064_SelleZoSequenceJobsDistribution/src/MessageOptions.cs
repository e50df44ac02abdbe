/*
 * Holds immutable messaging settings that are checked once, in the constructor.
 */
using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
	public sealed class MessageOptions
	{
		public string GroupName { get; }

		public string Scope { get; }

		public int MaxSendMessageRetries { get; }

		public MessageOptions(string scope, string groupName, int maxSendMessageRetries)
		{
            // Empty or whitespace-only names also throw ArgumentNullException, not only null. The
            // scope is stored unchecked and may be null.
            if (string.IsNullOrWhiteSpace(groupName))
				throw new ArgumentNullException(nameof(groupName));

            GroupName = groupName;
            Scope = scope;

			// Zero retries are accepted; only negative values throw.
			if (maxSendMessageRetries < 0)
				throw new ArgumentException($"{ nameof(MaxSendMessageRetries) } must be >= 0");

			MaxSendMessageRetries = maxSendMessageRetries;
		}
	}
}
