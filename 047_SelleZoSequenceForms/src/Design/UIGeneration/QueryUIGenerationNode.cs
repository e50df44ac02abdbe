using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one query: its generator and its templates by name
	/// (case-insensitive).
	/// </summary>
	sealed class QueryUIGenerationNode : UIGenerationNode
	{
		private readonly IDictionary<string, TemplateUIGenerationNode> templates =
			new Dictionary<string, TemplateUIGenerationNode>(StringComparer.OrdinalIgnoreCase);

		internal QueryUIGenerationNode() { }

		internal Guid GeneratorId
		{
			get;
			set;
		}

		internal IDictionary<string, TemplateUIGenerationNode> Templates
		{
			get { return templates; }
		}
	}
}
