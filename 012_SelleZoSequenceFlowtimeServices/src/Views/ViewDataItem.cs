/*
 * A property bag holding one row of view data, keyed by name. It is filled either from every
 * property of a record or only from the data columns of a column set. Its value hook turns null,
 * DBNull and very old dates into empty strings.
 */
using System;
using System.Linq;

using System.ComponentModel;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [Serializable]
    public class ViewDataItem : PropertyBag<string, object>
    {
        #region Constructors

        public ViewDataItem()
            : base()
        {
        }

        public ViewDataItem(ObjectDataRecord record)
            : this()
        {
            foreach (PropertyDescriptor property in record.GetProperties())
            {
                this.Add(property.Name, ComponentModelUtil.GetValue(record, property.Name));
            }
        }

        public ViewDataItem(ObjectDataRecord record, ViewColumnsCollection columns)
            : this()
        {
            if (columns != null)
            {
                // Only DataViewColumn entries add values; menu, icon and custom columns contribute
                // no key. Each key is the column name, and each value comes from the column's
                // GetValue.
                foreach (DataViewColumn column in columns.OfType<DataViewColumn>())
                {
                    this.Add(column.Name, column.GetValue(record));
                }
            }
        }

        #endregion
        #region Compare overrides
        protected bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }
        #endregion

        #region PropertyBag Members

        /// <summary>
        /// Null and DBNull become "". A DateTime whose date part is on or before the cutoff in the
        /// code also becomes "", so any time on the cutoff day itself is blanked too.
        /// </summary>
        protected override object ValueInspector(string key, object val)
        {
            if (val == null || Convert.IsDBNull(val))
            {
                return String.Empty;
            }
            if (val.GetType() == typeof(DateTime))
            {
                if (((DateTime)val).Date <= new DateTime(1900, 1, 1))
                {
                    return String.Empty;
                }
            }
            return val;
        }

        #endregion
    }
}
