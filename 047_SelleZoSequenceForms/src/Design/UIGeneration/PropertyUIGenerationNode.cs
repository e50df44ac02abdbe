using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one property of a template: whether it is generated (by
	/// default it is) and its generator (none: the template's default).
	/// </summary>
	sealed class PropertyUIGenerationNode : UIGenerationNode
	{
		internal PropertyUIGenerationNode()
		{
			Enabled = true;
		}

		internal Guid GeneratorId
		{
			get;
			set;
		}

		internal bool Enabled
		{
			get;
			set;
		}
	}
}
