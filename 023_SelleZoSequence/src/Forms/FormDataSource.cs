/*
 * Reads and writes form data through table data sources, and subclasses supply the views, the key
 * lookup and the public update entry point. Select builds a filter from the form's data key and
 * any search criteria, picks one of three executor calls, and turns the returned DataSet,
 * DataTable or data reader into a DataView. Update walks the rows of a form instance and
 * dispatches each by action type to insert, update or delete logic. Each of these handles subform
 * data before writing the row itself, and keeps file-upload attachments in step through the
 * attachments manager. Virtual On… hooks surround every database write so subclasses can adjust
 * values or react.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms {
    public abstract class FormDataSource {
        public abstract FormDataView GetFormDataView(FormDataSourceSelectArguments arguments);
        public abstract FormDataView GetSubformDataView(SubformField subform, FormDataSourceSelectArguments arguments);
        public abstract void Update(FormDataSourceUpdateArguments arguments);
        /// <summary>
        /// Supplies the key that identifies the form's record; Select may receive null here, and
        /// DoDelete also uses it to find each subform's rows.
        /// </summary>
        protected abstract DataKey GetDataKey(Form form, DbTableDataSourceDefinition ds);

        public FormDataSource() { }
        /// <summary>
        /// Without a manager, every attachment hook throws through EnsureAttachmentManager.
        /// </summary>
        public FormDataSource(AttachmentsManager attachmentsManager) {
            this.attachmentsManager = attachmentsManager;
        }

        public virtual FormDataView GetFormDataView() {
            return GetFormDataView(null);
        }
        public virtual FormDataView GetSubformDataView(SubformField subform) {
            return GetSubformDataView(subform, null);
        }

        /// <summary>
        /// The key decides the path. A single form with a key runs the filtered query. No key at
        /// all runs an unfiltered call with arguments 0 and 1. A keyed multiple form gets a sorted
        /// query, paged when PageSize is non-zero. totalRowCount comes from the executor only on
        /// the paged path; otherwise it is the number of rows in the returned view.
        /// </summary>
        internal DataView Select(Form form, DbTableDataSourceDefinition ds, FormDataSourceSelectArguments arguments, out DataKey key, out int totalRowCount) {
            Guard.ArgumentNotNull("form", form);
            Guard.ArgumentNotNull("ds", ds);
            Guard.ArgumentNotNull("arguments", arguments);
            object data = null;
            
            IDbTableDataSourceExecutor executor = (IDbTableDataSourceExecutor)ds.GetExecutor();
            ((IDbDataSourceExecutorEx)executor).UseNoLock = true;
            // Set on paths whose executor call reports no total, so the count is taken from the
            // view afterwards.
            bool tempSelectAll = false;
            key = GetDataKey(form, ds);
            totalRowCount = 0;

            // Key members become equality terms, and the search criteria are appended after them.
            DbDataSourceExecutionFilter filter = new DbDataSourceExecutionFilter();
            if (key != null) {
                foreach (DataKeyMember member in key.KeyValues) {
                    filter.Add(member.Key, member.Value, DbComparisonOperator.Equals);
                }
            }
            if (arguments.SearchCriteria != null) {
                foreach (DbDataSourceExecutionFilterItem item in arguments.SearchCriteria) {
                    filter.Add(item);
                }
            }

            if (!form.IsMultiple && key != null) {
                data = executor.Execute(filter);
                tempSelectAll = true;
            } else if (key == null) {
                // Search criteria and ordering are not used on this path.
                data = executor.Execute((IDictionary<string, object>)null, 0, 1);
            } else {
                string orderBy = null;
                if (arguments != null && !string.IsNullOrEmpty(arguments.OrderBy)) {
                    // Only the exact text "Ascending" sorts ascending; null, "Descending" or any
                    // other value gives "desc".
                    string direction = arguments.OrderDirection == "Ascending" ? "asc" : "desc";
                    orderBy = arguments.OrderBy + " " + direction;
                }

                if (arguments.PageSize == 0) {
                    data = executor.Execute(filter, orderBy);
                    tempSelectAll = true;
                } else {
                    data = executor.Execute(filter, arguments.PageSize, arguments.PageIndex, orderBy, out totalRowCount);
                }
            }

            // GetView throws when the executor returned null.
            DataView result = GetView(data);
            if (null != result && tempSelectAll) {
                totalRowCount = result.Count;
            }
            return result;
        }

        /// <summary>
        /// Copies the paging, search and sort settings into a new view; with null arguments the
        /// view keeps its own defaults.
        /// </summary>
        protected FormDataView CreateView(Form form, DbTableDataSourceDefinition ds, FormDataSourceSelectArguments arguments) {
            FormDataView result = new FormDataView(this, form, ds);

            if (arguments != null) {

                result.PageIndex = arguments.PageIndex;
                result.PageSize = arguments.PageSize;
                result.SearchCriteria = arguments.SearchCriteria;

                if (!string.IsNullOrEmpty(arguments.OrderBy)) {
                    string columnName = arguments.OrderBy;
                    ListSortDirection direction = ListSortDirection.Ascending;
                    if (!string.IsNullOrEmpty(arguments.OrderDirection)) {
                        // Enum.Parse is case-sensitive here, so only the exact names "Ascending"
                        // or "Descending" parse; any other text throws.
                        direction = (ListSortDirection)Enum.Parse(typeof(ListSortDirection), arguments.OrderDirection);
                    }
                    result.SetSortInternal(columnName, direction);
                }

            }

            return result;
        }

        /// <summary>
        /// A null instance is a no-op; rows are written in their collection order.
        /// </summary>
        protected void Update(DbTableDataSourceDefinition ds, FormInstance data) {
            if (data == null) {
                return;
            }
            foreach (FormInstanceRow r in data.Rows) {
                Update(data.Form, ds, r);
            }
        }
        /// <summary>
        /// Any action type other than Delete or Insert reaches DoUpdate, which writes the row only
        /// for Update but still processes its subforms.
        /// </summary>
        protected void Update(Form form, DbTableDataSourceDefinition ds, FormInstanceRow data) {
            if (data.ActionType == FormInstanceRowActionType.Delete) {
                DoDelete(form, ds, data.UniqueDataKey);
            } else if (data.ActionType == FormInstanceRowActionType.Insert) {
                DoInsert(form, ds, data);
            } else {
                DoUpdate(form, ds, data);
            }
        }
        /// <summary>
        /// With the default of false, CanDeleteData allows a delete only when KeyFields is non-null
        /// and empty.
        /// </summary>
        protected virtual bool IsSystemKey(string key) {
            return false;
        }
        protected virtual bool ValidateDataKey(DataKey key, Form form, DbTableDataSourceDefinition ds) {
            // Single forms always pass; multiple forms need a non-null key with at least one
            // member.
            return !form.IsMultiple || (key != null && (key.KeyValues.Length > 0));
        }
        protected virtual void OnInserting(Form form, DbTableDataSourceDefinition ds, IDictionary<string, object> values) { }
        protected virtual void OnInserted(Form form, DbTableDataSourceDefinition ds, object identityValue, IDictionary<string, object> values) { }
        protected virtual void OnUpdating(Form form, DbTableDataSourceDefinition ds, DataKey dataKey, IDictionary<string, object> values) { }
        protected virtual void OnUpdated(Form form, DbTableDataSourceDefinition ds, DataKey dataKey, IDictionary<string, object> values) { }
        protected virtual void OnDeleting(Form form, DbTableDataSourceDefinition ds, DataKey dataKey) { }
        protected virtual void OnDeleted(Form form, DbTableDataSourceDefinition ds, DataKey dataKey) { }
        /// <summary>
        /// Assigns the new Guid that AddAttachment then stores; DoInsertOrUpdateAttachment takes
        /// this path only when the id is still Guid.Empty.
        /// </summary>
        protected virtual void OnAttachmentInserting(AttachmentInfo attachmentInfo) {
            EnsureAttachmentManager();
            attachmentInfo.AttachmentId = Guid.NewGuid();
        }
        protected virtual void OnAttachmentUpdating(AttachmentInfo attachmentInfo) {
            EnsureAttachmentManager();
        }
        protected virtual void OnAttachmentDeleting(Guid attachmentId) {
            EnsureAttachmentManager();
        }

        /// <summary>
        /// Subform instances are saved first, so child rows are written before the parent row.
        /// </summary>
        private void DoInsert(Form form, DbTableDataSourceDefinition ds, FormInstanceRow data) {
            foreach (SubformField subform in form.Fields.OfType<SubformField>()) {
                SubformFieldInstance subRow = data.OfType<SubformFieldInstance>().FirstOrDefault(sfp => sfp.Field.Id == subform.Id);
                if (subRow != null && subRow.SubformInstance != null) {
                    Update((DbTableDataSourceDefinition)subform.DataSource, subRow.SubformInstance);
                }
            }

            if (data.ActionType == FormInstanceRowActionType.Insert) {
                // Case-insensitive keys, so column names that differ only in case share one entry.
                IDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                foreach (InputFieldInstance input in data) {
                    InputField field = input.Field as InputField;
                    if (field == null || !field.IsUpdatable)
                        continue;

                    if (input is FileUploadFieldInstance) {
                        FileUploadFieldInstance f = (FileUploadFieldInstance)input;
                        if (f.AttachmentInfo != null) {
                            DoInsertOrUpdateAttachment(f.AttachmentInfo);
                        } else if (f.AttachmentId != Guid.Empty) {
                            AttachmentInfo att = attachmentsManager.GetAttachment(f.AttachmentId);
                            AttachmentInfo newAtt = new AttachmentInfo();
                            newAtt.ContentLength = att.ContentLength;
                            newAtt.FileName = att.FileName;
                            newAtt.Content = att.Content;
                            DoInsertOrUpdateAttachment(newAtt);
                            f.AttachmentInfo = newAtt;
                        }
                    }

                    input.SaveInternal(values, true);
                }
                // The hook may add or change values; the null conversion runs after it, so nulls
                // it adds are converted too.
                OnInserting(form, ds, values);
                IDbTableDataSourceExecutor table = (IDbTableDataSourceExecutor)ds.GetExecutor();
                HandleNullValues(values);
                object identity = table.ExecuteInsert(values);
                // The returned identity is stored under the table's first auto-increment column,
                // so OnInserted sees the new key.
                if (identity != null) {
                    string column = GetIdentityKeyField(ds);
                    values[column] = identity;
                }
                OnInserted(form, ds, identity, values);
            }
        }
        private void DoUpdate(Form form, DbTableDataSourceDefinition ds, FormInstanceRow data) {
            foreach (SubformField subform in form.Fields.OfType<SubformField>()) {
                SubformFieldInstance subRow = data.OfType<SubformFieldInstance>().FirstOrDefault(sfp => sfp.Field.Id == subform.Id);
                if (subRow != null && subRow.SubformInstance != null) {
                    FormInstance sub = subRow.SubformInstance;
                    Update((DbTableDataSourceDefinition)subform.DataSource, sub);
                }
            }
            if (data.ActionType == FormInstanceRowActionType.Update) {
                // A missing key becomes an empty one. Multiple forms then fail validation and
                // throw; single forms continue with an empty key.
                DataKey key = data.UniqueDataKey ?? new DataKey(new DataKeyMember[0]);
                if (!ValidateDataKey(key, form, ds))
                    throw ThrowUtil.FormDataSourceInvalidDataKey(key, form, ds);
                IDbTableDataSourceExecutor table = (IDbTableDataSourceExecutor)ds.GetExecutor();
                IDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

                foreach (InputFieldInstance input in data) {
                    InputField field = input.Field as InputField;
                    if (field == null || !field.IsUpdatable)
                        continue;

                    if (input is FileUploadFieldInstance) {
                        FileUploadFieldInstance f = (FileUploadFieldInstance)input;
                        if (f.AttachmentInfo != null) {
                            DoInsertOrUpdateAttachment(f.AttachmentInfo);
                        } else if (f.AttachmentId != Guid.Empty) {
                            AttachmentInfo att = attachmentsManager.GetAttachment(f.AttachmentId);
                            AttachmentInfo newAtt = new AttachmentInfo();
                            newAtt.ContentLength = att.ContentLength;
                            newAtt.FileName = att.FileName;
                            newAtt.Content = att.Content;
                            DoInsertOrUpdateAttachment(newAtt);
                            f.AttachmentInfo = newAtt;
                        } else if (f.HasValue && string.IsNullOrEmpty(f.Value as string)) {
                            // This is the case in which the attachment has been removed!
                            FormDataRowView storedRow = GetStoredRow(form, ds, key);
                            object storedId = storedRow != null ? storedRow[((FileUploadField)field).DbSecondaryFieldName] : null;
                            if (storedId != null && storedId != DBNull.Value)
                                DoDeleteAttachment((Guid)storedId);
                        }
                    }
                    input.SaveInternal(values, true);
                }
                // When no updatable fields contributed values, the update and both hooks are
                // skipped.
                if (values.Count > 0) {
                    OnUpdating(form, ds, key, values);
                    HandleNullValues(values);
                    table.ExecuteUpdate(values, key.ToDictionary());
                    OnUpdated(form, ds, key, values);
                }
            }
        }
        /// <summary>
        /// Returns silently when CanDeleteData refuses; an invalid key throws only after that check
        /// passes.
        /// </summary>
        private void DoDelete(Form form, DbTableDataSourceDefinition ds, DataKey key) {
            if (!CanDeleteData(ds))
                return;
            if (!ValidateDataKey(key, form, ds))
                throw ThrowUtil.FormDataSourceInvalidDataKey(key, form, ds);

            // Deletes each subform's data first, using the subform's own key. Each of those
            // recursive deletes is subject to the same checks.
            foreach (SubformField subform in form.Fields.OfType<SubformField>()) {
                Form subf = subform.Subform;
                DbTableDataSourceDefinition subDs = (DbTableDataSourceDefinition)subform.DataSource;
                DataKey subKey = GetDataKey(subf, subDs);
                DoDelete(subf, subDs, subKey);
            }

            // The stored row is loaded only when the form has a file upload field, since it is
            // needed only to find attachment ids.
            if (form.Fields.OfType<FileUploadField>().ToList().Count > 0) {
                //Find the row to be deleted
                FormDataRowView rowToDelete = GetStoredRow(form, ds, key);
                if (rowToDelete != null) {
                    //Delete associated attachments
                    foreach (FileUploadField fileUploadField in form.Fields.OfType<FileUploadField>()) {
                        object uniqueIdentifier = rowToDelete[fileUploadField.DbSecondaryFieldName];
                        if (uniqueIdentifier != null && uniqueIdentifier != DBNull.Value) {
                            Guid attachmentId = (Guid)uniqueIdentifier;
                            //delete attachment
                            DoDeleteAttachment(attachmentId);
                        }
                    }
                }
            }

            IDbTableDataSourceExecutor table = (IDbTableDataSourceExecutor)ds.GetExecutor();
            OnDeleting(form, ds, key);
            table.ExecuteDelete(key.ToDictionary());
            OnDeleted(form, ds, key);
        }
        /// <summary>
        /// An empty id means the attachment is new and gets an id from OnAttachmentInserting; any
        /// other id updates the existing attachment.
        /// </summary>
        private void DoInsertOrUpdateAttachment(AttachmentInfo attachmentInfo) {
            if (attachmentInfo.AttachmentId == Guid.Empty) {
                OnAttachmentInserting(attachmentInfo);
                attachmentsManager.AddAttachment(attachmentInfo);
            } else {
                OnAttachmentUpdating(attachmentInfo);
                attachmentsManager.UpdateAttachment(attachmentInfo);
            }
        }

        /// <summary>
        /// A DataSet yields its first table's view. A reader is copied into a new table and closed,
        /// and its view is made read-only.
        /// </summary>
        private DataView GetView(object data) {
            Guard.ArgumentNotNull("data", data);
            if (data is DataSet)
                return ((DataSet)data).Tables[0].DefaultView;
            else if (data is DataTable)
                return ((DataTable)data).DefaultView;
            else if (data is IDataReader) {
                DataTable result = new DataTable();
                DbDataReaderAdapter adapter = new DbDataReaderAdapter();
                adapter.FillFromReader(result, (IDataReader)data);
                ((IDataReader)data).Close();
                DataView view = result.DefaultView;
                view.AllowNew = false;
                view.AllowEdit = false;
                view.AllowDelete = false;
                return view;
            } else {
                throw ThrowUtil.FormDataSourceUnderlyingDataSourceTypeNotSupported(data.GetType());
            }
        }
        /// <summary>
        /// Keys are copied to a list first because assigning values while enumerating the
        /// dictionary's own key collection would throw.
        /// </summary>
        private static void HandleNullValues(IDictionary<string, object> values) {
            foreach (string key in values.Keys.ToList()) {
                if (values[key] == null) {
                    values[key] = DBNull.Value;
                }
            }
        }
        /// <summary>
        /// Returns null when the table has no auto-increment column.
        /// </summary>
        private string GetIdentityKeyField(DbTableDataSourceDefinition ds) {
            string key = ds.TableSchema
                .Columns
                .Where((c) => c.IsAutoIncrement)
                .Select((c) => c.ColumnName)
                .FirstOrDefault();
            return key;
        }

        private void EnsureAttachmentManager() {
            if (attachmentsManager == null) {
                throw ThrowUtil.FormDataSourceAttachmentManagerRequired();
            }
        }
        private void DoDeleteAttachment(Guid attachmentId) {
            OnAttachmentDeleting(attachmentId);
            attachmentsManager.DeleteAttachment(attachmentId);
        }
        /// <summary>
        /// Suppressing the ambient transaction makes this read run outside the caller's
        /// transaction. It builds an unpaged view and returns the first row whose UniqueKey == the
        /// given key, or null.
        /// </summary>
        private FormDataRowView GetStoredRow(Form form, DbTableDataSourceDefinition ds, DataKey key) {
            FormDataRowView row = null;
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Suppress)) {
                FormDataView view = CreateView(form, ds, null);
                if (view != null)
                    row = view.ToList().FirstOrDefault(r => r.UniqueKey == key);
                scope.Complete();
            }
            return row;
        }
        /// <summary>
        /// Refuses when KeyFields is null or contains any key that IsSystemKey rejects; an empty
        /// list is allowed.
        /// </summary>
        private bool CanDeleteData(DbTableDataSourceDefinition ds) {
            if (ds.KeyFields == null) {
                return false;
            }
            foreach (string key in ds.KeyFields) {
                if (!IsSystemKey(key))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Null when the parameterless constructor was used.
        /// </summary>
        private AttachmentsManager attachmentsManager;
    }
}
