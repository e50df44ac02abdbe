/*
 * Declares a disposable LINQ query provider with model, load options, services and factory, which
 * creates queries by name, typed, untyped or over data rows, and contexts.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq;

public interface IEntityProvider : IQueryProvider, IDisposable
{
	EntityModel Model
	{
		get;
	}
	EntityLoadOptions LoadOptions
	{
		get;
	}
	EntityCommonServices CommonServices
	{
		get;
	}
	EntityFactory Factory
	{
		get;
	}
	IEntityQuery CreateQuery(string queryName);
	IEntityQuery<T> CreateQuery<T>(string queryName);
	IDataQuery CreateDataQuery(string queryName);
	IEntityContext CreateContext();
}
