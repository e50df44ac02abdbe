using System.Collections.ObjectModel;
using System.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Base for layout generators that build a whole form or grid from a data query.
	/// </summary>
	public abstract class QueryUIGeneratorInfo<T> : UIGeneratorInfo<T>,
			IQueryUIGeneratorInfo where T : IUIGenerator, new()
	{	 
        /// <summary>
        /// Gets all template UI generator info that are associated with this query
        /// </summary>
        public abstract ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get;
        }


		/// <summary>
		/// Constructor
		/// </summary>
		protected QueryUIGeneratorInfo()
		{

		}
        
		/// <summary>
		/// The base accepts every query; IsQueryGeneratorApplicable also requires the generator's
		/// Id to be registered, so applicability alone is not enough.
		/// </summary>
		public virtual bool IsApplicable(EntityQuery query)
		{
            return true;
		}
	
	}
}
