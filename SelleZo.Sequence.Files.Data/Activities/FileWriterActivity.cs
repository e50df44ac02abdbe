using System;
using System.Collections.Generic;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Files.Data.Activities
{
    /// <summary>
    /// The activity that writes the records of a source query to a file laid out by a file definition.
    /// Written from the file data designer's callers (043): the wizard sets its file data source
    /// (definition and file name), the source query and the query's field assignments.
    /// </summary>
    [Serializable]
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
    }
}
