/*
 * Base for the UI generation nodes, giving each the name it is keyed by.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	abstract class UIGenerationNode
	{
		protected UIGenerationNode() { }

		internal string Name
		{
			get;
			set;
		}
	}
}
