/*
 * Holds a recipient taken from sent messages, either copied from a MessageInstance or given by
 * name, instance id and organization. CreateRecipients turns it into at most one
 * RecipientCreationResult: an active user looked up by id, or an email-only placeholder when no
 * user id is set. Equality adds user, organization and email to the base comparison.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Process;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public sealed class MessageInstanceRecipient : Recipient
	{
		/// <summary>
		/// Copies only the addressee's user id, organization and email; MessageInstanceId and Name
		/// stay unset.
		/// </summary>
		public MessageInstanceRecipient(MessageInstance messageInstance)
		{
			Guard.ArgumentNotNull(nameof(messageInstance), messageInstance);

			UserId = messageInstance.ToId;
			OrganizationId = messageInstance.OrganizationId;
			Email = messageInstance.Email;
		}

		/// <summary>
		/// A recipient picked from the recipients of sent messages: one message instance (with the
		/// organization it went through), or a whole group of them (messageInstanceId 0).
		/// </summary>
		public MessageInstanceRecipient(string name, long messageInstanceId, int organizationId)
		{
			Name = name;
			MessageInstanceId = messageInstanceId;
			OrganizationId = organizationId;
		}

		public long MessageInstanceId
		{
			get { return Get<long>("MessageInstanceId"); }
			private set { Set("MessageInstanceId", value); }
		}

		/// <summary>
		/// Where the recipient sits in the recipients tree it was picked from.
		/// </summary>
		public string Path
		{
			get { return Get<string>("Path"); }
			set { Set("Path", value); }
		}

		public int UserId
		{
			get { return Get<int>("UserId"); }
			private set { Set("UserId", value); }
		}

		public int OrganizationId
		{
			get { return Get<int>("OrganizationId"); }
			private set { Set("OrganizationId", value); }
		}

		public string Email
		{
			get { return Get<string>("Email"); }
			private set { Set("Email", value); }
		}

		public override string RecipientTypeDisplayName { get { return "Message Instance Recipient"; } }
		public override IEnumerable<RecipientCreationResult> CreateRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
		{
			// A user id of 0 selects the email path; a nonzero id never falls back to email, so a
			// missing or inactive user yields an empty result.
			int userId = UserId;
			if (userId != 0)
			{
				User user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
				if (user != null && user.IsActive)
					return new[] { new RecipientCreationResult(
                        user.UserId, String.Empty, Guid.Empty, OrganizationId, EscalationLevel.NotSet, 0, user.CalendarId, user.TimeZone) };
			}
			else
			{
				string email = Email;
				// For example, with UserId 0 and a non-empty Email the single result carries user
				// id 0, organization 0, an empty calendar id and the local time zone.
				if (!string.IsNullOrEmpty(email))
				{
					// This just a 'dummy' recipient that will be replaced when calculating the  destinations
					return new[] {new RecipientCreationResult(0, email, Guid.Empty, 0, 
                        EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Local)};
				}
			}

			return new RecipientCreationResult[0];
		}

		/// <summary>
		/// MessageInstanceId and Path are not compared, so recipients picked from different
		/// instances with the same user, organization and email are equal.
		/// </summary>
		public override bool Equals(Recipient other)
		{
			var otherRecipient = other as MessageInstanceRecipient;

			return base.Equals(otherRecipient)
				&& UserId == otherRecipient.UserId
				&& OrganizationId == otherRecipient.OrganizationId
				&& Email == otherRecipient.Email;
		}
	}
}
