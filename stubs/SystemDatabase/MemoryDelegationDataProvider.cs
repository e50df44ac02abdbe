using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its delegation store, kept in memory for the life of the process: delegations
	/// (fldId, fldOrgEmp, fldReplaceEmp, fldStartDate, fldEndDate, fldEndDelegation, fldCompletionDate) and their items
	/// (workflowSpaceId, typeDelegation, sendEmail), kept from the portal's XML rows. A current delegation with an item
	/// of the space gives the replacement its rights there: type 1 (full control) process and instance, any other
	/// messages only. Listed by name (the class is internal, as the store contracts are):
	/// "SystemDatabase.MemoryDelegationDataProvider, SystemDatabase". Members no job reaches are not served.
	/// </summary>
	internal sealed class MemoryDelegationDataProvider : IDelegationDataProvider
	{
		readonly DataTable delegations = new DataTable("Delegation");
		readonly DataTable items = new DataTable("Item");

		public void Initialize(NameValueCollection config)
		{
			delegations.Columns.Add("fldId", typeof(int));
			delegations.Columns.Add("fldOrgEmp", typeof(int));
			delegations.Columns.Add("fldReplaceEmp", typeof(int));
			delegations.Columns.Add("fldStartDate", typeof(DateTime));
			delegations.Columns.Add("fldEndDate", typeof(DateTime));
			delegations.Columns.Add("fldEndDelegation", typeof(bool));
			delegations.Columns.Add("fldCompletionDate", typeof(DateTime));
			items.Columns.Add("workflowSpaceId", typeof(Guid));
			items.Columns.Add("typeDelegation", typeof(byte));
			items.Columns.Add("sendEmail", typeof(bool));
			items.Columns.Add("fldDelegationId", typeof(int));
		}

		public int UpdateDelegation(string xmlDelegation, int id, int userId, int replaceUserId, DateTime startDate, DateTime? endDate)
		{
			if (id == 0)
			{
				id = delegations.Rows.Count + 1;
				delegations.Rows.Add(id, userId, replaceUserId, startDate, endDate.HasValue ? (object)endDate.Value : DBNull.Value, false, DBNull.Value);
			}
			foreach (XElement row in XElement.Parse(xmlDelegation).Elements("DelegationRow"))
			{
				Guid space = new Guid((string)row.Element("workflowSpaceId"));
				foreach (DataRow item in ItemsOf(id).Where(i => (Guid)i["workflowSpaceId"] == space).ToList())
					items.Rows.Remove(item);
				if ((string)row.Element("status") != "Deleted")
					items.Rows.Add(space, byte.Parse((string)row.Element("typeDelegation")), bool.Parse((string)row.Element("sendEmail")), id);
			}
			return id;
		}

		public void EndDelegation(int id, DateTime completionDate)
		{
			DataRow delegation = delegations.Select("fldId = " + id).Single();
			delegation["fldEndDelegation"] = true;
			delegation["fldCompletionDate"] = completionDate;
		}

		public DataSet SelectItemByDelegationId(int id)
		{
			var set = new DataSet();
			set.Tables.Add(ItemsOf(id).Any() ? ItemsOf(id).CopyToDataTable() : items.Clone());
			return set;
		}

		public DataTable GetDelegationById(int id)
		{
			DataRow[] rows = delegations.Select("fldId = " + id);
			return rows.Length > 0 ? rows.CopyToDataTable() : delegations.Clone();
		}

		public DataSet GetDelegationItemsByUserId(int id, bool showHistory, DateTime now)
		{
			DataTable table = delegations.Clone();
			foreach (DataRow row in delegations.Rows)
			{
				if (((int)row["fldOrgEmp"] == id || (int)row["fldReplaceEmp"] == id) && (showHistory || Current(row, now)))
					table.ImportRow(row);
			}
			var set = new DataSet();
			set.Tables.Add(table);
			return set;
		}

		public DelegationRights GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId, DateTime now)
		{
			var types = delegations.Rows.Cast<DataRow>()
				.Where(d => (int)d["fldOrgEmp"] == originalUserId && (int)d["fldReplaceEmp"] == currentUserId && Current(d, now))
				.SelectMany(d => ItemsOf((int)d["fldId"])).Where(i => (Guid)i["workflowSpaceId"] == workflowSpaceId)
				.Select(i => (byte)i["typeDelegation"]).ToList();
			if (types.Count == 0)
				return DelegationRights.None;
			return types.Contains((byte)1) ? DelegationRights.AllowProcessAndInstance : DelegationRights.ViewProcessAndActivity;
		}

		/// <summary>
		/// This overload always throws NotSupportedException and ignores its XML argument, where a
		/// database-backed delegation store would write the rows; here only the six-argument
		/// UpdateDelegation above stores delegations and items.
		/// </summary>
		public void UpdateDelegation(string xmlDelegation) { throw new NotSupportedException("The system database's stand-in: its delegation store does not serve this."); }

		static bool Current(DataRow delegation, DateTime now)
		{
			return !(bool)delegation["fldEndDelegation"] && (DateTime)delegation["fldStartDate"] <= now && (delegation.IsNull("fldEndDate") || (DateTime)delegation["fldEndDate"] >= now);
		}

		IEnumerable<DataRow> ItemsOf(int id)
		{
			return items.Rows.Cast<DataRow>().Where(i => (int)i["fldDelegationId"] == id);
		}
	}
}
