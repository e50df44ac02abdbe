using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one template of a query: whether it is generated (by default
	/// it is) and its properties by name (case-insensitive).
	/// </summary>
	sealed class TemplateUIGenerationNode : UIGenerationNode
	{
		private readonly IDictionary<string, PropertyUIGenerationNode> properties =
			new Dictionary<string, PropertyUIGenerationNode>(StringComparer.OrdinalIgnoreCase);

		internal TemplateUIGenerationNode()
		{
			Enabled = true;
		}

		internal bool Enabled
		{
			get;
			set;
		}

		internal IDictionary<string, PropertyUIGenerationNode> Properties
		{
			get { return properties; }
		}
	}
}
