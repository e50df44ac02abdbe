using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services
{
	/// <summary>
	/// The outcome of a command on one item: the item's id, whether the command failed (or was
	/// cancelled) and why.
	/// </summary>
	[DataContract]
	public class CommandResult
	{
		public CommandResult(bool failed, string message)
			: this(null, failed, message)
		{
		}

		public CommandResult(string id, bool failed)
			: this(id, failed, null)
		{
		}

		public CommandResult(string id, bool failed, string message)
		{
			Id = id;
			Failed = failed;
			Message = message;
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public bool Failed { get; set; }

		[DataMember]
		public string Message { get; set; }
	}

	/// <summary>
	/// The outcomes of a command run on several items, one per item in order.
	/// </summary>
	[DataContract]
	public class MultipleItemsCommandResult
	{
		private List<CommandResult> items = new List<CommandResult>();

		[DataMember]
		public List<CommandResult> Items
		{
			get { return items; }
			set { items = value; }
		}

		/// <summary>
		/// True when the command failed on any item.
		/// </summary>
		[DataMember]
		public bool Failed
		{
			get { return items.Any(i => i.Failed); }
			set { }
		}

		public void Add(CommandResult result)
		{
			items.Add(result);
		}
	}

	/// <summary>
	/// A member of the organization (user, group or role) as lists show it.
	/// </summary>
	[DataContract]
	public class ObsMember
	{
		public ObsMember()
		{
		}

		public ObsMember(int id, string name)
		{
			Id = id;
			Name = name;
		}

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Name { get; set; }
	}

	/// <summary>
	/// The signed-in user as the portal shows it.
	/// </summary>
	[DataContract]
	public class AuthenticatedUserInfo
	{
		[DataMember]
		public int UserId { get; set; }

		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public string DisplayName { get; set; }
	}
}
