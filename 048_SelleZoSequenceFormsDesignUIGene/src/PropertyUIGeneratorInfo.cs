/*
 * Base class for per-property generator descriptions; by default it accepts every property for
 * every template.
 */
using System.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	public abstract class PropertyUIGeneratorInfo<T> : UIGeneratorInfo<T>,
			IPropertyUIGeneratorInfo where T : IUIGenerator, new()
	{
	   
		/// <summary>
		/// Constructor
		/// </summary>
		protected PropertyUIGeneratorInfo()
		{

		}

		/// <summary>
		/// GetApplicablePropertyGenerators keeps a generator only when this returns true, so
		/// without an override it is offered everywhere.
		/// </summary>
		public virtual bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
		{
            return true;
		}
	
	}
}
