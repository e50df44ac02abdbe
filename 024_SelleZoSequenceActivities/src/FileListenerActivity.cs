/*
 * Defines a listener activity that records the input it receives as a row in its table data
 * source. It always waits once. The first Execute call leaves the instance Pending, and the next
 * call inserts the input dictionary, adds the workflow instance id and the activity instance id,
 * and marks the instance Executed. FileDataSource holds a separate query and connection
 * definition, and while the activity is being edited a handler keeps it on DbReturnType.NonQuery.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using System.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Activities.Utility;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{8C80561E-A1C6-437e-92FF-F0D7A48E8EA4}", false)]
    [RsDisplayName("CmFileListenerActivityDisplayName")]
    [ActivityImage("FileListener.bmp")]
    public sealed class FileListenerActivity : ListenerActivity
    {
        public FileListenerActivity()
        {

        }

        #region Public properties

        [BasicUIBrowsableAttribute(true)]
        public string Query
        {
            // The query is stored as the command text of FileDataSource, not of the inherited
            // DataSource.
            get { return FileDataSource.CommandText; }
            set { FileDataSource.CommandText = value; }
        }

        [BasicUIBrowsableAttribute(true)]
        public string FolderLocation
        {
            get { return Get<string>("FolderLocation"); }
            set { Set<string>("FolderLocation", value); }
        }

        [BasicUIBrowsableAttribute(true)]
        public string ConnectionString
        {
            get
            {
                // Read-only, taken from the connection definition of FileDataSource.
                return FileDataSource.ConnectionDefinition.ConnectionString; 
            }
        }

        [BasicUIBrowsableAttribute(true)]
        public DbDataSourceDefinition FileDataSource
        {
            get
            {
                return GetOrCreate<DbDataSourceDefinition>("FileDataSource");
            }
        }

        #endregion

        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            // OnEndEdit removes this handler again, so it is active only during an edit session.
            FileDataSource.PropertyChanged += OnFileDataSourceChanged;

        }
        protected override void OnEndEdit()
        {
            base.OnEndEdit();
            FileDataSource.PropertyChanged -= OnFileDataSourceChanged;
        }
        protected override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstanceStatus st = ctx.CurrentInstance.Status;
            switch (st)
            {
                case ActivityInstanceStatus.Created:
                    // The first call always waits (Pending); the next call inserts the input and
                    // finishes, even when the input is null, which then fails the type check.
                    ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
                    break;
               
                case ActivityInstanceStatus.Pending:
                    ActivityInstance activityInstance = ctx.CurrentInstance;
                    // The status becomes Executed only if the insert succeeds, because InsertData
                    // rethrows any failure. Statuses other than Created and Pending are left
                    // unchanged.
                    InsertData(activityInstance, ctx.InputData);
                    activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                    break;
            }
        }

        #region Private methods

        private void InsertData(ActivityInstance activityInstance, object inputData)
        {
            try
            {
                IDictionary<string, object> parameters = inputData as IDictionary<string, object>;
                if (parameters == null)
                {
                    throw ThrowUtil.ActivityInputDataMustBeOfType(typeof(IDictionary<string, object>));
                }

                DbTableDataSourceDefinition ds = (DbTableDataSourceDefinition)DataSource;
                IDbTableDataSourceExecutor ex = (IDbTableDataSourceExecutor)DataSource.GetExecutor();

                // One key member is built per configured key field, with its value read from the
                // input by name. For KeyFields {"OrderId"} and input {OrderId: 5}, the key becomes
                // (OrderId, 5).
                DataKeyMember[] dataKeyMembers = new DataKeyMember[ds.KeyFields.Length];
                for (int i = 0; i < ds.KeyFields.Length; i++)
                {
                    dataKeyMembers[i] = new DataKeyMember(ds.KeyFields[i], parameters[ds.KeyFields[i]]);
                }

                // These two entries are written into the caller's dictionary itself, after the key
                // values are read and before the insert.
                parameters["fldIWfId"] = activityInstance.WorkflowInstanceId;
                parameters["fldIActId"] = activityInstance.Id;
                ex.ExecuteInsert(parameters);

                activityInstance.DataKeyValue = new DataKey(dataKeyMembers);
            }
            catch
            {
                activityInstance.SetModified();
                throw;
            }
        }

        private void OnFileDataSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to ReturnType are handled, and all other property changes are ignored.
            if (e.PropertyName == "ReturnType")
            {
                // The file data source must keep DbReturnType.NonQuery, so any other value is reset.
                if (FileDataSource.ReturnType != DbReturnType.NonQuery)
                {
                    FileDataSource.ReturnType = DbReturnType.NonQuery;
                }
            }
        }

        #endregion
    }
}
