using System;
using System.ComponentModel;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 024's own copy of the localized category attribute (in the namespace its users import, as
	/// the other parts' copies): the category is a key in this
	/// assembly's resources (SelleZo.Sequence.Activities.Rs).
	/// </summary>
	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		public RsCategoryAttribute(string category)
			: base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			return SelleZo.Sequence.Activities.Rs.ResourceManager.GetString(value);
		}
	}
}
