#region Using Directives
using System;
using SelleZo.Sequence.Runtime;
using System.Data;
#endregion

namespace SelleZo.Sequence.Data
{
    #region ISystemDefinitionView Interface
    /// <summary>
    /// Builds DataViews over the sequence table and column definition tables. The two GetView
    /// overloads differ only by cultureName, which selects the culture of the returned data; each
    /// call builds its own view from the given SystemDataManager.
    /// </summary>
    public interface ISystemDefinitionView
    {
        /// <summary>
        /// Creates a <see cref="DataView"/> implementation used for manipulating data
        /// stored in the sequence SysTableDefinition and SysColumnDefinition tables.
        /// Use this interface for data mining scenaries to obtain a <see cref="DataView"/>
        /// containing a the of all defined tables columns.
        /// </summary>
        /// <param name="dataManager">
        /// An <see cref="SystemDataManager"/> instance .
        /// </param>
        /// <param name="tableId">
        /// The target table defintion.
        /// </param>
        /// <returns>
        /// A <see cref="DataView"/> containing all defined table columns.
        /// </returns>
        DataView GetView(SystemDataManager dataManager, Guid tableId);
        /// <summary>
        /// Creates a <see cref="DataView"/> implementation used for manipulating data
        /// stored in the sequence SysTableDefinition and SysColumnDefinition tables.
        /// Use this interface for data mining scenaries to obtain a <see cref="DataView"/>
        /// containing a the of all defined tables columns.
        /// </summary>
        /// <param name="dataManager">
        /// An <see cref="SystemDataManager"/> instance .
        /// </param>
        /// <param name="tableId">
        /// The target table defintion.
        /// </param>
        /// <param name="cultureName">
        /// A string defining the desired culture.
        /// </param>
        /// <returns>
        /// A <see cref="DataView"/> containing all defined table columns.
        /// </returns>
        DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName);
    }
    #endregion
}
