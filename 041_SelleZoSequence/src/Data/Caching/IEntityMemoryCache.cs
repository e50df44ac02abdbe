/*
 * Declares a disposable string-keyed cache filled by a value factory under an entry policy, a
 * manager that takes change notices per entity name, and an unwrap contract.
 */
using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Data.Caching;

interface IEntityMemoryCache : IDisposable
{
	T GetOrAdd<T>(string key, Func<T> valueFactory, EntityMemoryCacheEntryPolicy policy);
	void Remove(string key);
}
interface IEntityMemoryCacheManager
{
	IEntityMemoryCache DefaultCache
	{
		get;
	}
	void NotifyChanged(EntityName entityName);
}
interface IWrappedDataSourceResultValue
{
	object Unwrap();
}
