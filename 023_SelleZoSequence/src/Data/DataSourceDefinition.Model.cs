using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;
using System;
using System.Diagnostics.CodeAnalysis;
namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents a <see cref="DataModel"/> element that contains the definition that links an external (DotNET Entity)
    /// data model with Script Activities.
    /// </summary>
    [Serializable]
    [ValidationSource(SourceName = "DataModel")]
    public abstract class DataModel : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataModel"/> class.
        /// </summary>
        protected DataModel()
        { }

        /// <summary>
        /// Gets the <see cref="DataSourceDefinitionCollection"/>.
        /// </summary>
        /// <value>The data source.</value>
        public virtual DataSourceDefinitionCollection DataSources
        {
            // The collection is created on first read and stored, so callers never get null.
            get { return GetOrCreate<DataSourceDefinitionCollection>("DataSources"); }
        }

        /// <summary>
        /// Gets or sets the entity model fragment. This will contain the entity data model.
        /// </summary>
        public virtual string EntityModelFragment
        {
            get { return Get<string>("EntityModelFragment"); }
            set { Set("EntityModelFragment", value); }
        }

        /// <summary>
        /// Lookup ignores case: "Customers" finds a source named "customers". The first match wins
        /// if names repeat, and null comes back when none matches.
        /// </summary>
        internal DataSourceDefinition GetDataSource(string dataSourceName)
        {
            foreach (var ds in DataSources)
            {
                if (String.Compare(ds.Name, dataSourceName, true) == 0)
                {
                    return ds;
                }
            }

            return null;
        }
    }
}
