using System.Linq;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Generate UI from the provided context and write it in the output.
	/// </summary>
	public interface IUIGenerator
	{
		/// <summary>
		/// Generate UI from the provided context and write it in the output.
		/// </summary>
		/// <param name="context">The UI generation context</param>
		string Generate(UIGenerationContext context);
	}
}
