/*
 * Ties form data to one activity instance, so that rows saved through the form carry that
 * instance's workflow and activity ids. The public Update is blocked, and saves go through
 * UpdateInternal, which passes the subform's or the activity's table definition to the base
 * Update. When the main form is saved and the instance has no key yet, OnInserted or OnUpdated
 * builds a key from the saved values and flags it. UpdateInternal then keeps that key as the new
 * original, or puts back the old key if the save throws. Key fields named fldIWfId and fldIActId
 * take their values from the instance, not from the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Activities.Locale;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Activities
{
	public class FormActivityDataSource : FormDataSource
	{
		#region Fields

		private ActivityInstance activityInstance;
		/// <summary>
		/// This is the key the instance held at construction or after the last successful save, and
		/// it is restored if a save fails.
		/// </summary>
		private DataKey originalDataKey;
		/// <summary>
		/// OnInserted or OnUpdated set this during a save when they assign a new key.
		/// </summary>
		private bool originalDataKeyChanged;
		private FormActivity formActivity;

		#endregion

		#region Constructors

		public FormActivityDataSource(ActivityInstance activityInstance)
			: this(activityInstance, null)
		{
		}

		public FormActivityDataSource(ActivityInstance activityInstance, AttachmentsManager attachmentsManager)
			: base(attachmentsManager)
		{
			Guard.ArgumentNotNull("activityInstance", activityInstance);

			this.activityInstance = activityInstance;
			// The cast throws if the instance's activity is not a FormActivity.
			this.formActivity = (FormActivity)activityInstance.Activity;
			this.originalDataKey = this.activityInstance.DataKeyValue;
		}

		#endregion

		#region Properties

		protected ActivityInstance ActivityInstance
		{
			get
			{
				return activityInstance;
			}
		}

		protected FormActivity FormActivity
		{
			get
			{
				return this.formActivity;
			}
		}

		#endregion

		#region Public Methods

		public override FormDataView GetFormDataView(FormDataSourceSelectArguments arguments)
		{
			return this.CreateView(this.formActivity.Form, (DbTableDataSourceDefinition)this.formActivity.DataSource, arguments);
		}

		public override FormDataView GetSubformDataView(SubformField subform, FormDataSourceSelectArguments arguments)
		{
			return this.CreateView(subform.Subform, (DbTableDataSourceDefinition)subform.DataSource, arguments);
		}

		/// <summary>
		/// Sealed so that subclasses cannot reopen direct updates; saves must go through
		/// UpdateInternal.
		/// </summary>
		public sealed override void Update(FormDataSourceUpdateArguments arguments)
		{
			throw ThrowUtil.FormActivityDataCannotBeUpdatedDirectly();
		}

		internal virtual void UpdateInternal(FormInstance inputData)
		{
			// Cleared first so that a flag left by an earlier save does not cause a commit or a
			// rollback in this one.
			originalDataKeyChanged = false;

			try
			{
				// A subform row is saved against its own field's table definition, and anything
				// else uses the activity's main data source.
				if (inputData is SubformInstance)
				{
					var subform = (SubformInstance)inputData;
					base.Update((DbTableDataSourceDefinition)subform.SubformField.DataSource, inputData);
				}
				else
				{
					base.Update((DbTableDataSourceDefinition)this.formActivity.DataSource, inputData);
				}

				// The newly assigned key becomes the fallback for later failed saves.
				if (this.originalDataKeyChanged)
				{
					this.originalDataKey = this.activityInstance.DataKeyValue;
				}
			}
			catch
			{
				// Rolls back a key that was assigned during this save.
				if (this.originalDataKeyChanged)
				{
					this.activityInstance.DataKeyValue = this.originalDataKey;
				}

				throw;
			}
		}

		#endregion

		/// <summary>
		/// The main form, matched by Id, reuses the key stored on the instance. Subforms, or a main
		/// form with no stored key, build one from the definition's key fields and expressions.
		/// </summary>
		protected override DataKey GetDataKey(Form form, DbTableDataSourceDefinition ds)
		{
			if (this.formActivity.Form.Id == form.Id && activityInstance.DataKeyValue != null)
			{
				return this.activityInstance.DataKeyValue;
			}

			return this.GetDataKey(ds.KeyFields, ds.KeyValues);
		}

		/// <summary>
		/// Every system-key column in the row is overwritten with the instance's ids, whatever the
		/// form supplied; for example, a fldIActId column gets activityInstance.Id.
		/// </summary>
		protected override void OnInserting(Form form, DbTableDataSourceDefinition ds, IDictionary<string, object> values)
		{
			base.OnInserting(form, ds, values);

			foreach (var column in ds.TableSchema.Columns)
			{
				Func<object> setDelegate;
				
				if (this.IsSystemKey(column.ColumnName, out setDelegate))
				{
					values[column.ColumnName] = setDelegate();
				}
			}

		}

		/// <summary>
		/// Each key field gets one member: a system key takes the instance id, and any other field
		/// evaluates the matching expression against the instance. If a field that is not a system
		/// key has no usable expression, because keyValues is null or the lengths differ, the whole
		/// result is null. A null keyFields yields an empty key, not null.
		/// </summary>
		protected virtual DataKey GetDataKey(string[] keyFields, SqExpression[] keyValues)
		{
			List<DataKeyMember> dataKeyMembers = new List<DataKeyMember>();

			if (keyFields != null)
			{
				for (int i = 0; i < keyFields.Length; i++)
				{
					string keyField = keyFields[i];
					Func<object> setDelegate;

					if (IsSystemKey(keyField, out setDelegate))
					{
						var dataKeyMember = new DataKeyMember(keyField, setDelegate());

						dataKeyMembers.Add(dataKeyMember);
					}
					else if (keyValues != null && keyFields.Length == keyValues.Length)
					{
						var dataKeyMember = new DataKeyMember(keyField, keyValues[i].Invoke(this.activityInstance));

						dataKeyMembers.Add(dataKeyMember);
					}
					else
					{
						return null;
					}
				}
			}

			return new DataKey(dataKeyMembers.ToArray());
		}

		/// <summary>
		/// The name match ignores case, so "FLDIWFID" counts as well.
		/// </summary>
		protected override bool IsSystemKey(string key)
		{
			return
				string.Compare(key, "fldIWfId", StringComparison.InvariantCultureIgnoreCase) == 0 ||
				string.Compare(key, "fldIActId", StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		protected virtual bool IsSystemKey(string key, out Func<object> setDelegate)
		{
			setDelegate = null;

			if (string.Compare(key, "fldIWfId", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				// The delegates read the id when they are invoked, not when they are created.
				setDelegate = () => { return this.activityInstance.WorkflowInstance.Id; };
				return true;
			}
			else if (string.Compare(key, "fldIActId", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				setDelegate = () => { return this.activityInstance.Id; };
				return true;
			}

			return false;
		}

		/// <summary>
		/// Beyond the base checks, this rejects a key whose system members differ from the current
		/// instance's ids, such as a key belonging to another activity instance.
		/// </summary>
		protected override bool ValidateDataKey(DataKey key, Form form, DbTableDataSourceDefinition ds)
		{
			if (base.ValidateDataKey(key, form, ds) == false)
			{
				return false;
			}

			if (key != null && key.KeyValues != null)
			{
				foreach (var keyValue in key.KeyValues)
				{
					Func<object> setDelegate;

					if (IsSystemKey(keyValue.Key, out setDelegate) && !object.Equals(keyValue.Value, setDelegate()))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Unlike GetDataKey, a missing, null or DBNull value throws instead of returning null.
		/// With no key fields the result is null.
		/// </summary>
		protected DataKey CreateNewDataKey(string[] keyFields, IDictionary<string, object> values)
		{
			List<DataKeyMember> dataKeyMembers = new List<DataKeyMember>();

			if (keyFields != null)
			{
				foreach (var keyField in keyFields)
				{
					object value = null;
					Func<object> setDelegate;

					if (this.IsSystemKey(keyField, out setDelegate))
					{
						value = setDelegate();
					}
					else if (values.ContainsKey(keyField))
					{
						value = values[keyField];
					}

					if (value != null && value != DBNull.Value)
					{
						var dataKeyMember = new DataKeyMember(keyField, value);

						dataKeyMembers.Add(dataKeyMember);
					}
					else
					{
						throw ThrowUtil.FormActivityDataSourceUnableToCreateNewDataKey(keyFields);
					}
				}
			}

			return (dataKeyMembers.Count > 0) ? new DataKey(dataKeyMembers.ToArray()) : null;
		}

		protected override void OnInserted(Form form, DbTableDataSourceDefinition ds, object identityValue, IDictionary<string, object> values)
		{
			base.OnInserted(form, ds, identityValue, values);

			// This uses reference equality, unlike GetDataKey's Id match. A key is assigned only
			// when the instance has none.
			if (object.ReferenceEquals(this.formActivity.Form, form) && this.activityInstance.DataKeyValue == null)
			{
				this.activityInstance.DataKeyValue = this.CreateNewDataKey(ds.KeyFields, values);
				this.originalDataKeyChanged = true;
			}
		}

		protected override void OnUpdated(Form form, DbTableDataSourceDefinition ds, DataKey dataKey, IDictionary<string, object> values)
		{
			base.OnUpdated(form, ds, dataKey, values);

			if (object.ReferenceEquals(this.formActivity.Form, form) && this.activityInstance.DataKeyValue == null)
			{
				// Values from dataKey override same-named entries in values, because the second
				// dictionary is merged last.
				this.activityInstance.DataKeyValue = this.CreateNewDataKey(ds.KeyFields, MergeDictionaries(values, dataKey == null ? null : dataKey.ToDictionary()));
				this.originalDataKeyChanged = true;
			}
		}


		protected override void OnAttachmentInserting(AttachmentInfo attachmentInfo)
		{
			base.OnAttachmentInserting(attachmentInfo);

			// Each new attachment is tagged with this activity instance's id.
			attachmentInfo.ActivityInstanceId = this.activityInstance.Id;
		}

		/// <summary>
		/// The merge is a case-insensitive sorted copy in which dic2 wins on duplicate keys and
		/// either input may be null; for example, {A:1} and {a:2} give one entry with value 2.
		/// </summary>
		protected IDictionary<string, object> MergeDictionaries(IDictionary<string, object> dic1, IDictionary<string, object> dic2)
		{
			IDictionary<string, object> result = new SortedDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

			if (dic1 != null)
			{
				foreach (var row in dic1)
				{
					result[row.Key] = row.Value;
				}
			}

			if (dic2 != null)
			{
				foreach (var row in dic2)
				{
					result[row.Key] = row.Value;
				}
			}

			return result;
		}
	}
}
