/*
 * Declares the persistence contracts: a manager that persists and reports mandatory and
 * persistence fields, an options flag about generating indexes from the data source, and a
 * provider that enumerates managers.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace SelleZo.Sequence.Data
{
    #region IPersistenceManager Interface
    public interface IPersistenceManager
    {
        void Persist();

        IEnumerable<IDbDataField> GetMandatoryFields();
        IEnumerable<IDbDataField> GetPersistanceFields();
    }
    #endregion

    #region IPersistenceManagerOptions Interface
    public interface IPersistenceManagerOptions
    {
        bool AutoGenerateIndexesBasedOnDataSource { get; }
    }
    #endregion
    #region IPersistenceManager2 Interface
    /// <summary>
    /// Inherits IPersistenceManager, so implementers must also supply Persist and both field
    /// queries along with the indexes.
    /// </summary>
    public interface IPersistenceManager2 : IPersistenceManager
    {
        IEnumerable<Indexes.IDbTableIndex> GetTableIndexes();
    }
    #endregion

    #region IPersistenceManagerProvider Interface
    public interface IPersistenceManagerProvider
    {
        IEnumerable<IPersistenceManager> GetPersistanceManagers();
    }
    #endregion
}
