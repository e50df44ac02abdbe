/*
 * Abstract base for columns that produce a value from a record. Subclasses implement GetValue, and
 * this type adds a data type, a display format and filter and sort flags. DataType itself is not
 * serialized; instead a private TypeName member publishes a short type name under "Type".
 */
using System;
using SelleZo.Sequence.Views.Query;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public abstract class DataViewColumn : ViewColumn
    {
        private string format;

        #region Constructors

        public DataViewColumn()
        {
        }

        public DataViewColumn(string name, Type type)
            : base(name)
        {
            this.DataType = type;
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Returns the cell value for this column from a record that exposes its properties through
        /// a type descriptor.
        /// </summary>
        public abstract object GetValue(ICustomTypeDescriptor record);

        #endregion

        #region Properties

        /// <summary>
        /// Filtering and sorting default to on; CalculatedViewColumn overrides both to off.
        /// </summary>
        private bool filterable = true;
        [DataMember]
        public virtual bool Filterable
        {
            get
            {
                return filterable;
            }
            set
            {
                filterable = value;
            }
        }

        private bool sortable = true;
        [DataMember]
        public virtual bool Sortable
        {
            get
            {
                return sortable;
            }
            set
            {
                sortable = value;
            }
        }

        public Type DataType
        {
            get;
            set;
        }

        [DataMember(Name = "Type")]
        private string TypeName
        {
            get
            {
                // Unwraps Nullable<T> so clients see the underlying name: int? is serialized as
                // "Int32", not "Nullable`1".
                if (DataType.IsGenericType && DataType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    return DataType.GetGenericArguments()[0].Name;
                }
                return DataType.Name;
            }
            // Ignored, so deserializing does not restore DataType.
            set
            {
            }
        }

        [DataMember]
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        [DataMember]
        public override ViewColumnType ColumnType
        {
            get
            {
                return ViewColumnType.Data;
            }
            set
            {
            }
        }

        /// <summary>
        /// Defaults to true here, while the base ViewColumn defaults ShowCaption to false.
        /// </summary>
        private bool showCaption = true;

        [DataMember]
        public override bool ShowCaption
        {
            get
            {
                return showCaption;
            }
            set
            {
                showCaption = value;
            }
        }

        #endregion
    }
}
