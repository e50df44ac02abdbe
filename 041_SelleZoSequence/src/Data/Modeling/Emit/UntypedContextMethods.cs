/*
 * Provides static helpers that take the context and the row as plain objects. The four context
 * helpers cast to DataContext and forward the query name, and any arguments, to the matching
 * DataContext method. They return null when the object is not a DataContext, and that includes
 * null. The two row helpers cast straight to IDataRow and read or write a field by property name.
 */
using System.Data;

using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Reflection;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    internal static class UntypedContextMethods
    {
        internal static object GetEntityQuery(string queryName, object context)
        {
            DataContext sequenceContext = context as DataContext;
            if (sequenceContext != null)
            {
                return sequenceContext.GetDataQuery(queryName);
            }
            return null;
        }

        internal static object GetEntityTable(string queryName, object context)
        {
            DataContext sequenceContext = context as DataContext;
            if (sequenceContext != null)
            {
                return sequenceContext.GetDataTable(queryName);
            }
            return null;
        }

        /// <summary>
        /// Calls the ExecuteDataQuery overload that takes no parameter array, kept apart from
        /// ExecuteDataQuery below, which forwards its array as given.
        /// </summary>
        internal static object ExecuteDataQueryNoParameters(string queryName, object context)
        {
            DataContext sequenceContext = context as DataContext;
            if (sequenceContext != null)
            {
                return sequenceContext.ExecuteDataQuery(queryName);
            }
            return null;
        }

        internal static object ExecuteDataQuery(string queryName, object context, object[] parameters)
        {
            DataContext sequenceContext = context as DataContext;
            if (sequenceContext != null)
            {
                return sequenceContext.ExecuteDataQuery(queryName, parameters);
            }
            return null;
        }

        internal static object GetDataRowValue(string propertyName, object row)
        {
            // A row that is not an IDataRow throws InvalidCastException here; there is no null
            // fallback like the context helpers have.
            return ((IDataRow)row).Field(propertyName);
        }

        internal static void SetDataRowValue(string propertyName, object row, object value)
        {
            ((IDataRow)row).SetField(propertyName, value);
        }
    }
}
