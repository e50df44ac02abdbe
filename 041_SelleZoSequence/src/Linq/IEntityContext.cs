/*
 * Declares a disposable context that gives tables by query name and submits or clears its changes.
 */
using System;

namespace SelleZo.Sequence.Linq;

public interface IEntityContext : IDisposable
{
	IEntityProvider Provider
	{
		get;
	}
	IEntityTable GetTable(string queryName);
	IEntityTable<T> GetTable<T>(string queryName);
	IDataTable GetDataTable(string queryName);
	void SubmitChanges();
	void ClearChanges();
}
