/*
 * A plain data holder for a search: the provider, search text, page, rows and total count.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
	public class EmployeesListSearchContext
	{
		public IServiceProvider Provider { get; set; }
		public String Search { get; set; }
		public Int32 Page { get; set; }
		public Int32 Rows { get; set; }
		public Int32 TotalCount { get; set; }
	}
}
