/*
 * Base data holder that pairs a generator's Guid id with a display name for the client. Both are
 * plain read/write properties.
 */
using System;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientUIGeneratorInfo
	{
		private Guid id;
		private string displayName;

		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		public ClientUIGeneratorInfo()
		{

		}
	}
}
