using System;
using System.ComponentModel;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 024's own copy of the localized display name attribute (in the namespace its users import, as
	/// the other parts' copies): the name is a key in this
	/// assembly's resources (SelleZo.Sequence.Activities.Rs).
	/// </summary>
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		public RsDisplayNameAttribute(string name)
		{
			base.DisplayNameValue = SelleZo.Sequence.Activities.Rs.ResourceManager.GetString(name);
		}
	}
}
