/*
 * Holds the ignore list, created empty. The property hands out the list itself, so callers add
 * entries to it directly.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence
{
	internal sealed class ApplyChangesOptions
	{
		#region Fields
		
		private List<ApplyChangesIgnorePropery> ignoreProperties;
		
		#endregion
		
		#region Constructors
		
		internal ApplyChangesOptions()
		{
			ignoreProperties = new List<ApplyChangesIgnorePropery>();
		}
		
		#endregion
		
		#region Properties
		
		internal List<ApplyChangesIgnorePropery> IgnoreProperties
		{
			get
			{
				return ignoreProperties;
			}
		}
		
		#endregion
	}
}
