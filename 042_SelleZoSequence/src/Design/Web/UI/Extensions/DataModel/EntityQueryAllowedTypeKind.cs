/*
 * Flags for the kinds of entity query that may be allowed. Each value is a distinct bit, so the
 * flags combine with bitwise OR.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common.EntityView;
using com = SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	[System.Flags]
	public enum EntityQueryAllowedTypeKind
	{
		Table = 0x1,
		Lookup = 0x2,
		StoredProcedure = 0x4,
		Service = 0x8,
		SqlQuery = 0x10,
        File =0x20,
		/// <summary>
		/// 0x3F is the OR of all six single flags, 0x1 through 0x20.
		/// </summary>
		All = 0x3F,
	}
}
