/*
 * Web designer for EntityDataModel workflow elements. Its only member declares which kinds of
 * entity query the designer accepts.
 */
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Extensions.Activities.Configuration;
using SelleZo.Sequence.Extensions.Services.Configuration;
using SelleZo.Sequence.Handlers;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class EntityDataModelWebDesigner : WorkflowElementWebDesigner<EntityDataModel>
	{
		

		/// <summary>
		/// Combines five flags with bitwise OR: table, lookup, stored procedure, service and file.
		/// Being virtual, a subclass can return a different set.
		/// </summary>
		protected internal virtual EntityQueryAllowedTypeKind AllowedEntityQueryTypeKind
		{
			get
			{
				return (EntityQueryAllowedTypeKind.Table | EntityQueryAllowedTypeKind.Lookup | EntityQueryAllowedTypeKind.StoredProcedure
					| EntityQueryAllowedTypeKind.Service | EntityQueryAllowedTypeKind.File);
			}
		}
	}
}
