using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Files.Data.Activities
{
    /// <summary>
    /// The activity that writes the records of a source query to a file laid out by a file definition.
    /// The file data designer's wizard (043) sets its file data source (definition and file name), the
    /// source query and the query's field assignments.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{3C8E5B71-6F2A-4D19-B0E4-9A7D1C25F843}", "File Writer")]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public class FileWriterActivity : Activity
    {
        public FileDataSourceDefinition FileDataSourceDefinition
        {
            get
            {
                var value = Get<FileDataSourceDefinition>(nameof(FileDataSourceDefinition));
                if (value == null)
                {
                    value = new FileDataSourceDefinition();
                    Set(nameof(FileDataSourceDefinition), value);
                }
                return value;
            }
            set { Set(nameof(FileDataSourceDefinition), value); }
        }

        public SqExpression SourceQuery
        {
            get { return Get<SqExpression>(nameof(SourceQuery)); }
            set { Set(nameof(SourceQuery), value); }
        }

        public ICollection<FileFieldAssignment> QueryFieldAssignments
        {
            get
            {
                var value = Get<List<FileFieldAssignment>>(nameof(QueryFieldAssignments));
                if (value == null)
                {
                    value = new List<FileFieldAssignment>();
                    Set(nameof(QueryFieldAssignments), value);
                }
                return value;
            }
        }

        /// <summary>
        /// Writes one row a record of the source query to the file the data source names: each
        /// assignment's value, read with the record as the expression's data source (<c>ds.Item</c>),
        /// goes to its field through the writer of the file definition.
        /// </summary>
        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance instance = ctx.CurrentInstance;
            try
            {
                var definition = FileDataSourceDefinition;
                if (definition.FileDefinition == null)
                {
                    throw new InvalidOperationException("The file writer '" + Name + "' has no file definition.");
                }
                RuntimeExpression runtimeContext = RuntimeExpression.Create(instance);
                object rows = SourceQuery == null || SourceQuery.IsEmpty ? null : SourceQuery.Invoke(true, runtimeContext);
                var path = definition.GetFilePath(new object[] { runtimeContext });

                using (var stream = File.Create(path))
                using (var writer = definition.FileDefinition.GetDataWriter(stream))
                {
                    writer.BeginPage();
                    if (rows != null)
                    {
                        IMethodDataReader reader = CreateReader(rows);
                        RuntimeExpression rowContext = RuntimeExpression.Create(instance, reader);
                        while (reader.MoveNext())
                        {
                            writer.BeginRow();
                            foreach (FileFieldAssignment assignment in QueryFieldAssignments)
                            {
                                writer.Write(assignment.FieldName, assignment.Value.Invoke(true, rowContext));
                            }
                            writer.EndRow();
                        }
                    }
                    writer.EndPage();
                    writer.Flush();
                }
                instance.SetStatus(ActivityInstanceStatus.Executed);
            }
            finally
            {
                instance.SetModified();
            }
        }

        /// <summary>
        /// The reader over the records of the query: a table's rows or a sequence's items.
        /// </summary>
        private static IMethodDataReader CreateReader(object rows)
        {
            var table = rows as DataTable;
            IEnumerable items = table != null ? table.Rows : (IEnumerable)rows;
            Type elementType = table != null ? typeof(DataRow) : items.GetType().GetEnumerableElementType();
            Type readerType = typeof(MethodDataReader<,>).MakeGenericType(items.GetType(), elementType);
            return (IMethodDataReader)Activator.CreateInstance(readerType, items, items);
        }
    }
}
