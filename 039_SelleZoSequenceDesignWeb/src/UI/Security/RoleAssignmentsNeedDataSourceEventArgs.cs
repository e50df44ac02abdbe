/*
 * Event arguments that tell a NeedDataSource handler which kind of role assignment list to supply.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class RoleAssignmentsNeedDataSourceEventArgs : EventArgs
	{
		private RoleAssignmentsDataSourceType dataSourceType;

		public RoleAssignmentsNeedDataSourceEventArgs(RoleAssignmentsDataSourceType dataSourceType)
		{
			this.dataSourceType = dataSourceType;
		}

		public RoleAssignmentsDataSourceType DataSourceType { get { return this.dataSourceType; } }
	}
}
