using System;
using System.Data;
using System.IO;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// A data model's data source over a file: the file definition (CSV, ...) says how the records are
    /// laid out, the file name expression says which file is read. The file data designer (043) sets
    /// FileDefinition, FileName, ConnectionName and RelativePath.
    /// </summary>
    [Serializable]
    public class FileDataSourceDefinition : DataSourceDefinition
    {
        public FileDefinition FileDefinition
        {
            get { return Get<FileDefinition>(nameof(FileDefinition)); }
            set { Set(nameof(FileDefinition), value); }
        }

        public SqExpression FileName
        {
            get { return Get<SqExpression>(nameof(FileName)); }
            set { Set(nameof(FileName), value); }
        }

        /// <summary>
        /// The file transfer connection the file is read through; empty for a local or shared path.
        /// </summary>
        public string ConnectionName
        {
            get { return Get<string>(nameof(ConnectionName), string.Empty); }
            set { Set(nameof(ConnectionName), value); }
        }

        /// <summary>
        /// The folder (an expression), relative to the connection's root, the file name is taken in.
        /// </summary>
        public SqExpression RelativePath
        {
            get { return Get<SqExpression>(nameof(RelativePath)); }
            set { Set(nameof(RelativePath), value); }
        }

        public override IDataSourceExecutor GetExecutor()
        {
            return new FileDataSourceExecutor(this);
        }

        /// <summary>
        /// The path of the file: the file name expression evaluated with the given parameters, in the
        /// relative path when one is set.
        /// </summary>
        internal string GetFilePath(object[] args)
        {
            if (FileName == null || FileName.IsEmpty)
            {
                throw new InvalidOperationException("The file data source '" + Name + "' has no file name.");
            }
            var fileName = Convert.ToString(FileName.Invoke(args));
            var relativePath = RelativePath == null || RelativePath.IsEmpty ? null : Convert.ToString(RelativePath.Invoke(args));
            return string.IsNullOrEmpty(relativePath) ? fileName : Path.Combine(relativePath, fileName);
        }

        private sealed class FileDataSourceExecutor : IDataSourceExecutor
        {
            private readonly FileDataSourceDefinition definition;

            public FileDataSourceExecutor(FileDataSourceDefinition definition)
            {
                this.definition = definition;
            }

            public object Execute()
            {
                return Execute(new DataSourceExecutionContext());
            }

            /// <summary>
            /// Reads every record of the file into a table named after the data source.
            /// </summary>
            public object Execute(DataSourceExecutionContext context)
            {
                if (definition.FileDefinition == null)
                {
                    throw new InvalidOperationException("The file data source '" + definition.Name + "' has no file definition.");
                }
                var path = definition.GetFilePath(context.ExpressionParameters.ToArray());
                var table = new DataTable(definition.Name);
                using (var stream = File.OpenRead(path))
                using (var reader = definition.FileDefinition.GetDataReader(stream))
                {
                    // A file reader knows a field's type only from a record, so the columns take any
                    // value and each record's values are added as they are read.
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                }
                return table;
            }
        }
    }

    /// <summary>
    /// One field of a file writer's output and the expression its value is taken from.
    /// </summary>
    [Serializable]
    public class FileFieldAssignment : WorkflowElement
    {
        public string FieldName
        {
            get { return Get<string>(nameof(FieldName)); }
            set { Set(nameof(FieldName), value); }
        }

        public SqExpression Value
        {
            get { return Get<SqExpression>(nameof(Value)); }
            set { Set(nameof(Value), value); }
        }
    }
}
