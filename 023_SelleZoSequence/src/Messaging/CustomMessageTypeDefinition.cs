/*
 * Reads custom message type rows from a system data table identified by TableDataSourceGuid and
 * turns them into CustomMessageTypeDefinition objects. Every lookup calls
 * GetCusomMessageTypesDefinitionDataTable, loading the whole table on each call. It then picks one
 * row by name (case-insensitive), by Guid or by the integer fldTypeValue column, or lists all rows
 * sorted by name. Loaded rows go through the private four-argument constructor, so they keep their
 * stored Guid, while the internal constructors mint a new one. The DataBinding attributes map the
 * properties to the same column names the lookups read.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Runtime;    
	using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a custom message type definition.
    /// </summary>
    [Serializable]
    public class CustomMessageTypeDefinition : ISystemDefinitionObject
    {

        /// <summary>
        /// Identifies the data source passed to SystemDataManager.GetDataTable; every load in this
        /// class uses it.
        /// </summary>
        public static readonly Guid TableDataSourceGuid = new Guid("C9C0F5E8-C029-4530-BF1B-7ADE81F9E41D"); 

        private Guid id;
        private string name;
        private string icon;
        private string url;

        /// <summary>
        /// Defaults icon and URL to empty strings and gets a fresh Guid through the chained
        /// constructors.
        /// </summary>
        internal CustomMessageTypeDefinition(string name)
            : this(name, string.Empty, string.Empty)
        { }

        /// <summary>
        /// Each call gets a new Guid from Guid.NewGuid, so two definitions built with the same name
        /// still have distinct Ids.
        /// </summary>
        internal CustomMessageTypeDefinition(string name, string icon, string url)
            : this(Guid.NewGuid(), name, icon, url)
        { }

        /// <summary>
        /// The only constructor that accepts an Id; the lookups use it to rebuild a definition with
        /// the Guid stored in fldGuid.
        /// </summary>
        private CustomMessageTypeDefinition(Guid id, string name, string icon, string url)
        {
            this.id = id;
            this.name = name;
            this.url = url;
            this.icon = icon;
        }
	
        /// <summary>
        /// Gets the instance unique identifier.
        /// </summary>
        [DataBinding("fldGuid")]
        public Guid Id
        {
            // Id has no setter, so it keeps the value given at construction.
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the business name.
        /// </summary>
        [DataBinding("fldTypeName")]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        /// <summary>
        /// Gets the icon of the message.
        /// </summary>
        [DataBinding("fldIcon")]
        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }
        
        /// <summary>
        /// Gets the URL of the message.
        /// </summary>
        [DataBinding("fldUrl")]
        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }
     
        /// <summary>
        /// Gets the custom type by its name.
        /// </summary>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <param name="typeName">
        /// Name of the type.
        /// </param>
        /// <returns>
        /// The <see cref="CustomMessageTypeDefinition"/>.
        /// </returns>
        public static CustomMessageTypeDefinition GetCustomType(SystemDataManager dataManager, string typeName)
        {
            // Throws before any data access if dataManager is null; typeName is not checked, and a
            // null name matches only a row whose fldTypeName is null.
            Guard.ArgumentNotNull(nameof(dataManager), dataManager);

            CustomMessageTypeDefinition cusomMssageTypeDefinition = null;

            var customTypes = GetCusomMessageTypesDefinitionDataTable(dataManager);

            // Yields null when the table is null, has no rows, or has no matching row.
            if (customTypes != null && customTypes.Rows.Count > 0)
            {
                var row = customTypes
                    .AsEnumerable()
                    .FirstOrDefault(dr => string.Compare(dr.Field<string>("fldTypeName"), typeName, true) == 0);

                if (row != null)
                {
                    cusomMssageTypeDefinition = new CustomMessageTypeDefinition(
                        row.Field<Guid>("fldGuid"),
                        row.Field<string>("fldTypeName"),
                        row.Field<string>("fldIcon"),
                        row.Field<string>("fldUrl"));
                }
            }

            return cusomMssageTypeDefinition;
        }

        /// <summary>
        /// Gets the custom type by its unique identifier.
        /// </summary>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <param name="Id">
        /// The unique identifier.
        /// </param>
        /// <returns>
        /// The <see cref="CustomMessageTypeDefinition"/>.
        /// </returns>
        public static CustomMessageTypeDefinition GetCustomType(SystemDataManager dataManager, Guid Id)
        {
            Guard.ArgumentNotNull(nameof(dataManager), dataManager);

            CustomMessageTypeDefinition cusomMssageTypeDefinition = null;

            var customTypes = GetCusomMessageTypesDefinitionDataTable(dataManager);

            if (customTypes != null && customTypes.Rows.Count > 0)
            {
                // Matches the stored Guid exactly; the first matching row in table order wins.
                var row = customTypes
                    .AsEnumerable()
                    .FirstOrDefault(dr => dr.Field<Guid>("fldGuid") == Id);

                if (row != null)
                {
                    cusomMssageTypeDefinition = new CustomMessageTypeDefinition(
                        row.Field<Guid>("fldGuid"),
                        row.Field<string>("fldTypeName"),
                        row.Field<string>("fldIcon"),
                        row.Field<string>("fldUrl"));
                }
            }

            return cusomMssageTypeDefinition;
        }

        /// <summary>
        /// Gets the custom type by its value.
        /// </summary>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="CustomMessageTypeDefinition"/>.
        /// </returns>
        public static CustomMessageTypeDefinition GetCustomType(SystemDataManager dataManager, int value)
        {
            Guard.ArgumentNotNull(nameof(dataManager), dataManager);

            CustomMessageTypeDefinition cusomMssageTypeDefinition = null;

            var customTypes = GetCusomMessageTypesDefinitionDataTable(dataManager);

            if (customTypes != null && customTypes.Rows.Count > 0)
            {
                // Matches on fldTypeValue, a column no property of this class exposes, so the
                // returned definition carries only Guid, name, icon and URL.
                var row = customTypes
                    .AsEnumerable()
                    .FirstOrDefault(dr => dr.Field<int>("fldTypeValue") == value);

                if (row != null)
                {
                    cusomMssageTypeDefinition = new CustomMessageTypeDefinition(
                        row.Field<Guid>("fldGuid"),
                        row.Field<string>("fldTypeName"),
                        row.Field<string>("fldIcon"),
                        row.Field<string>("fldUrl"));
                }
            }

            return cusomMssageTypeDefinition;
        }

        /// <summary>
        /// Gets the custom types.
        /// </summary>
        /// <param name="dataManager">
        /// The data manager.
        /// </param>
        /// <returns>
        /// The custom types.
        /// </returns>
        internal static IEnumerable<CustomMessageTypeDefinition> GetCustomMessageTypes(SystemDataManager dataManager)
        {
            Guard.ArgumentNotNull(nameof(dataManager), dataManager);

            var customTypes = GetCusomMessageTypesDefinitionDataTable(dataManager);

            // The list stays null when the table is null, so callers get null rather than an empty
            // sequence; a table with no rows yields an empty list.
            IList<CustomMessageTypeDefinition> list = null;

            if (customTypes != null)
            {
                list = new List<CustomMessageTypeDefinition>();
                // Sorts by fldTypeName with the default string comparer regardless of table order;
                // OrderBy is stable, so rows with equal names keep their table order.
                foreach (var row in customTypes.AsEnumerable().OrderBy(r => DataRowExtensions.Field<string>(r, "fldTypeName")))
                {
                    var item = new CustomMessageTypeDefinition(
                        DataRowExtensions.Field<Guid>(row, "fldGuid"),
                        DataRowExtensions.Field<string>(row, "fldTypeName"),
                        DataRowExtensions.Field<string>(row, "fldIcon"),
                        DataRowExtensions.Field<string>(row, "fldUrl"));

                    list.Add(item);
                }
            }

            return list;
        }

        private static DataTable GetCusomMessageTypesDefinitionDataTable(SystemDataManager dataManager)
        {
            // GetDataTable fills the table through its out argument, and whatever it assigns is
            // returned unchanged.
            DataTable types = new DataTable();
            dataManager.GetDataTable(TableDataSourceGuid, out types);
            return types;
        }
    }
}
