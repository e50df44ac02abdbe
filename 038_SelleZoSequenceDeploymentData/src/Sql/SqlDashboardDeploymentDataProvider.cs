/*
 * Reads and writes dashboard deployment data by calling named stored procedures through the
 * inherited Provider, which Initialize must have set before any method here runs. Each reading
 * method builds a command and opens a reader with CommandBehavior.CloseConnection, so disposing
 * the reader also closes the connection. Each row's fldGuid, fldName and fldType columns are
 * mapped into a DashboardDeploymentItem. List methods collect every row, while single lookups read
 * only the first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Dashboard;

namespace SelleZo.Sequence.Deployment.Data.Sql
{
	internal class SqlDashboardDeploymentDataProvider : DashboardDeploymentDataProvider
	{
		public override StringCollection GetDashboardDeploymentItemTypes()
		{
			StringCollection items = new StringCollection();

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDashboardDeploymentItemTypes");
			// Only the fldType column is read and each row adds one string, so an empty result set
			// gives an empty collection rather than null.
			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				while (dr.Read())
				{
					items.Add(dr.Get<string>("fldType"));
				}
			}

			return items;
		}

		public override DashboardDeploymentItemCollection GetStoredProcedures()
		{
			DashboardDeploymentItemCollection items = new DashboardDeploymentItemCollection();

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetStoredProcedures");
			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				while (dr.Read())
				{
					DashboardDeploymentItem item = new DashboardDeploymentItem(dr.Get<Guid>("fldGuid"), dr.Get<string>("fldName"), dr.Get<string>("fldType"));

					items.Add(item);
				}
			}

			return items;
		}

		public override IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item)
		{
			DashboardDeploymentItemCollection items = new DashboardDeploymentItemCollection();

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetItemDependencies");
			// Dependencies are looked up by both the item's Id and its Type, so item must not be
			// null.
			cmd.AddInParameter("@id", DbType.Guid, item.Id);
			cmd.AddInParameter("@type", DbType.String, item.Type);

			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				while (dr.Read())
				{
					DashboardDeploymentItem childItem = new DashboardDeploymentItem(dr.Get<Guid>("fldGuid"), dr.Get<string>("fldName"), dr.Get<string>("fldType"));

					items.Add(childItem);
				}
			}

			return items;
		}

		public override byte[] GetDashboardDeploymentPackage(Guid id, out string contentType)
		{
			byte[] content = null;
			// An out parameter must be assigned on every path, so it starts as null; when no row
			// matches, both the returned array and contentType stay null.
			contentType = null;

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDashboardPackage");
			cmd.AddInParameter("@id", DbType.Guid, id);

			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				if (dr.Read())
				{
					content = dr.Get<byte[]>("fldPackage");
					contentType = dr.Get<string>("fldPackageContentType");
				}
			}

			return content;
		}

		public override void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType)
		{
			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_AddDashboardPackage");
			cmd.AddInParameter("@id", DbType.Guid, id);
			cmd.AddInParameter("@package", DbType.Binary, package);
			// The length is read from package itself, so a null package throws before the command
			// is executed.
			cmd.AddInParameter("@packageLength", DbType.Int32, package.Length);
			cmd.AddInParameter("@packageContentType", DbType.String, contentType);

			Provider.ExecuteNonQuery(cmd);
		}

		public override DashboardDeploymentItem GetStoredProcedure(string storedProcedure)
		{
			// Stays null when no stored procedure of that name is returned, so callers must check
			// for null.
			DashboardDeploymentItem item = null;

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetStoredProcedure");
			cmd.AddInParameter("@name", DbType.String, storedProcedure);

			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				if (dr.Read())
				{
					item = new DashboardDeploymentItem(dr.Get<Guid>("fldGuid"), dr.Get<string>("fldName"), dr.Get<string>("fldType"));
				}
			}

			return item;
		}
	}
}
