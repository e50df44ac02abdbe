/*
 * A plain name-and-id pair, both strings, set through the constructor.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
	public class GroupListItem
	{
		public GroupListItem(String Name, String Id)
		{
			this.Name = Name;
			this.Id = Id;
		}

		public String Name { get; set; }
		public String Id { get; set; }
	}
}
