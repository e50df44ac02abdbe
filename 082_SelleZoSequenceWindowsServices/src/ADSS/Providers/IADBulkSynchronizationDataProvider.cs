using System.DirectoryServices;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Html.Transformations;
using System.Collections.Generic;
using System;
using System.Data;

namespace SelleZo.Sequence.WindowsServices.ADSS.Providers
{
	/// <summary>
	/// Bulk path: helper tables are filled from the directory, bulk copied, then merged into the
	/// target tables.
	/// </summary>
	public interface IADBulkSynchronizationDataProvider : IDataProvider
	{
		/// <summary>
		/// Geneate helper data tables
		/// </summary>
		DataSet GenerateHelperDataTables();

		/// <summary>
		/// Remove helper data tables
		/// </summary>
		void ClearHelperTables();

		/// <summary>
		/// Fill in row
		/// </summary>
		/// <param name="row"></param>
		/// <param name="properties"></param>
		/// <param name="de"></param>
		void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de);

		/// <summary>
		/// Bulk insert from ds
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="table"></param>
		/// <param name="properties"></param>
		void BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties);

		/// <summary>
		/// Merge operation
		/// </summary>
		void MergeEmployees(UniqueKeyProperty uniqueKey);

		/// <summary>
		/// Merge operation
		/// </summary>		
		void MergeOrganizations();

		/// <summary>
		/// CheckedIfSqlTimeoutException
		/// </summary>
		/// <param name="ex">Exception</param>
		bool CheckedIfSqlTimeoutException(Exception ex);

		/// <summary>
		/// Find conflicts before mergin.
		/// </summary>
		/// <returns></returns>
		int FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt);

		/// <summary>
		/// Clear old conflicting data from ADSS_DB.
		/// </summary>
		/// <param name="numberOfCyclesToStore">Number of cycles, how many should be stored.</param>
		void ClearOldConflictingRows(int numberOfCyclesToStore);
	}
}
