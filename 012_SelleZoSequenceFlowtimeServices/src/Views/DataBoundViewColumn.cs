/*
 * A column bound to one named field of a record, with sort and filter settings carried alongside.
 * GetValue reads the field named by DataField through the record's type descriptor.
 */
using System;

using System.Runtime.Serialization;
using System.ComponentModel;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class DataBoundViewColumn : DataViewColumn
    {
        #region Constructors

        public DataBoundViewColumn()
        {
        }

        /// <summary>
        /// DataField defaults to the column name, so ("Status", typeof(string)) binds to field
        /// "Status".
        /// </summary>
        public DataBoundViewColumn(string name, Type type)
            : this(name, type, name)
        {
        }

        public DataBoundViewColumn(string name, Type type, string dataField)
            : base(name, type)
        {
            this.DataField = dataField;
        }

        /// <summary>
        /// Maps the database type to a CLR type with DbTypeConvertor before chaining to the
        /// constructor above.
        /// </summary>
        public DataBoundViewColumn(string name, System.Data.DbType dbType, string dataField)
            : this(name, DbTypeConvertor.ToType(dbType), dataField)
        {
        }


        #endregion

        public override object GetValue(ICustomTypeDescriptor record)
        {
            // Reads by DataField, not by Name, so the column name and the source field can differ.
            return ComponentModelUtil.GetValue(record, this.DataField);
        }

        #region Properties

        [DataMember]
        public string DataField
        {
            get;
            set;
        }

        [DataMember]
        public bool Sort
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the System.Web sort direction, unlike ListViewRequest, whose SortDirection comes
        /// from SelleZo.Sequence.Views.
        /// </summary>
        [DataMember]
        public System.Web.UI.WebControls.SortDirection SortDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to Int32.MaxValue, the largest possible order value.
        /// </summary>
        private int sortOrder = Int32.MaxValue;

        [DataMember]
        public int SortOrder
        {
            get
            {
                return sortOrder;
            }
            set
            {
                sortOrder = value;
            }
        }

        private bool filter;

        [DataMember]
        public virtual bool Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
            }
        }

        private ConditionOperator conditionOperator;

        [DataMember]
        public virtual ConditionOperator ConditionOperator
        {
            get
            {
                return conditionOperator;
            }
            set
            {
                conditionOperator = value;
            }
        }

        #endregion
    }
}
