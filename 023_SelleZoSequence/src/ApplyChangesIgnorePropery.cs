/*
 * Pairs an owner type with a property name. Both are set at construction and exposed read-only,
 * and one pair forms an entry in ApplyChangesOptions' ignore list.
 */
using System;

namespace SelleZo.Sequence
{
	internal sealed class ApplyChangesIgnorePropery
	{
		#region Fields
		
		private Type ownerType;
		private String propertyName;
		
		#endregion
		
		#region Constructors
		
		internal ApplyChangesIgnorePropery(Type ownerType, String propertyName)
		{
			this.ownerType = ownerType;
			this.propertyName = propertyName;
		}
		
		#endregion
		
		#region Properties
		
		internal Type OwnerType
		{
			get
			{
				return ownerType;
			}
		}
		
		internal String PropertyName
		{
			get
			{
				return propertyName;
			}
		}
		
		#endregion
	}
}
