/*
 * Produces the design-time content for grid visuals. The visual's skin, fetched by GetVisualSkin
 * with the argument "Default", becomes the JSON object that gets advanced formatting merged in.
 * The shared design-time content base then finishes and writes it.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class DesigntimeGridVisualFormatterBinding : VisualFormatterBinding<GridFormatter>, IDesigntimeVisualFormatterBinding, IVisualFormatterBinding, IDataStreamElementBinding
	{
		public DesigntimeGridVisualFormatterBinding(VisualDescriptor visualDescriptor) 
			: base(visualDescriptor)
		{
		}

		object IDataStreamElementBinding.GetContent(IRequest request)
		{
			string skin = this.VisualDescriptor.GetVisualSkin("Default");
			return new GridVisualFormatterContent(this.VisualFormatter, skin, request);
		}

		private class GridVisualFormatterContent : DesigntimeVisualFormatterContent<GridFormatter>
		{
			public GridVisualFormatterContent(GridFormatter formatter, string skin, IRequest request)
				: base(formatter, skin, request)
			{
			}

			protected override JObject CreateFormattedContent()
			{
				// The skin must be a JSON object string, because JObject.Parse throws on anything
				// else, including null or empty.
				var content = JObject.Parse(this.Skin);
				this.MergeAdvancedFormatting(content);
				return content;
			}
		}
	}
}
