/*
 * A serializable, sealed BusinessRule marked Obsolete that adds only a parameterless constructor.
 */
using System;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	[Obsolete]
	public sealed class StandardBusinessRule : BusinessRule
	{
		public StandardBusinessRule(): base(){}
	}
}
