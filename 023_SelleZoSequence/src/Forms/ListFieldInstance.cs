/*
 * Runtime value of a list field, kept in two parts: Value holds the key from the secondary column,
 * and TextValue holds the display text from the primary column. Load and Save convert both through
 * GetValue. SetDefaultValues looks up the text for a default key in the field's data source and
 * assigns both parts only when a text is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security.Permissions;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents an instance of List input field within <see cref="FormInstance"/>
	/// </summary>
	[Serializable]
	public class ListFieldInstance : InputFieldInstance
	{
		/// <summary>
		/// Unlike Value, setting TextValue does not mark the instance modified, so a save limited
		/// to modified instances skips a change to the text alone.
		/// </summary>
		private object textValue;

		/// <summary>
		/// Creates a new List input field instance for the specified field.
		/// </summary>
		/// <param name="field">An input field.</param>
		public ListFieldInstance(ListField field)
			: base(field)
		{
		}

		/// <summary>
		/// Gets or sets the text value of input field instance.
		/// </summary>
		public object TextValue
		{
			get { return this.textValue; }
			set { this.textValue = value; }
		}

		protected override void Load(IDictionary<string, object> items)
		{
			ListField field = this.Field as ListField;
			if (field != null)
			{
				object itemValue;
				if (items.TryGetValue(field.DbFieldName, out itemValue))
				{
					this.TextValue = GetValue(itemValue, field.DbFieldType, true, field.ConvertEmptyStringToNull, Owner.Culture);
				}

				// Each column is read only if present; a missing key leaves that part unchanged.
				// Assigning Value marks the instance modified.
				if (items.TryGetValue(field.DbSecondaryFieldName, out itemValue))
				{
					this.Value = GetValue(itemValue, field.DbSecondaryFieldType, true, field.ConvertEmptyStringToNull, Owner.Culture);
				}
			}
		}

		protected override void Save(IDictionary<string, object> items)
		{
			ListField field = this.Field as ListField;
			if (field != null)
			{
				items[field.DbFieldName] = GetValue(this.textValue, field.DbFieldType, field.DbFieldIsNullable, field.ConvertEmptyStringToNull, this.Owner.Culture);
				// Both columns use the text column's nullability and are written even when null.
				items[field.DbSecondaryFieldName] = GetValue(base.Value, field.DbSecondaryFieldType, field.DbFieldIsNullable, field.ConvertEmptyStringToNull, this.Owner.Culture);
			}
		}

		protected override void SetDefaultValues(IFormDefaultValueProvider provider)
		{
			ListField field = this.Field as ListField;
			if (field != null && field.DefaultValue != null)
			{
				var ds = field.DataSource;

				if(ds != null)
				{
					// The default is converted to the key type, not the text type. With an Int32
					// key, a default of 5 given as text becomes the integer 5 before the lookup.
					var value = GetValue(provider.GetValue(field.DefaultValue), field.DbSecondaryFieldType, true,
					field.ConvertEmptyStringToNull, this.Owner.Culture);

					if(value != null)
					{
						object text = null;
						
						// Only these two definition kinds are queried. With any other source, text
						// stays null and no default is applied.
						if(ds is DbTableDataSourceDefinition)
						{
							TryGetDefaultText((DbTableDataSourceDefinition)ds, field, value, out text);
						}
						else if(ds is DbDataSourceDefinition)
						{
							TryGetDefaultText((DbDataSourceDefinition)ds, field, value, out text);
						}

						// A reader cell holding DBNull is not null, so it still counts as found
						// and is assigned.
						if(text != null)
						{
							this.Value = value;
							this.TextValue = text;
						}
					}
				}
			}
		}

		private static bool TryGetDefaultText(DbTableDataSourceDefinition ds, ListField field, object value, out object text)
		{
			text = null;

			var executor = ds.GetExecutor() as IDbTableDataSourceExecutor;

			if(executor == null)
				return false;

			var executionKeys = new Dictionary<string, object>();

			// The lookup is keyed by DataValueField alone; a null DataValueField makes
			// Dictionary.Add throw.
			executionKeys.Add(field.DataValueField, value);

			object result = null; 

			try
			{
				result = executor.Execute(executionKeys);

				return TryGetDefaultTextFromResult(result, field.DataTextField, out text);
			}
			finally
			{
				// The result, such as a data reader, is disposed even when reading it throws.
				var disposable = result as IDisposable;

				if(disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		private static bool TryGetDefaultText(DbDataSourceDefinition ds, ListField field, object value, out object text)
		{
			text = null;
			var executor = ds.GetExecutor() as DbDataSourceExecutor;

			if(executor == null)
				return false;

			var executionContext = new DataSourceExecutionContext();

			foreach(var parameter in ds.Parameters)
			{
				// Every declared parameter gets a value: the one named @fieldValue, matched
				// case-insensitively, receives the key, and all others receive DBNull.
				if(parameter.ParameterName.Equals("@fieldValue", StringComparison.InvariantCultureIgnoreCase))					
				{
					executionContext.ExecutionParameters[parameter.ParameterName] = value;
				}
				else
				{
					executionContext.ExecutionParameters[parameter.ParameterName] = DBNull.Value;
				}
			}

			object result = null;

			try
			{
				result = executor.Execute(executionContext);

				return TryGetDefaultTextFromResult(result, field.DataTextField, out text);
			}
			finally
			{
				var disposable = result as IDisposable;

				if(disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		private static bool TryGetDefaultTextFromResult(object result, string textField, out object text)
		{
			bool found = false;
			text = null;

			// Only the first row counts. A reader yields the raw cell, while a DataSet cell is
			// turned into a string, so DBNull there becomes an empty string. Any other result type
			// yields no text.
			if (result is IDataReader)
			{
				IDataReader reader = (IDataReader)result;

				if (reader.Read())
				{
					text = reader[textField];
					found = true;
				}
			}
			else if (result is DataSet)
			{
				DataSet dataSet = (DataSet)result;

				if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
				{
					text = dataSet.Tables[0].Rows[0][textField].ToString();
					found = true;
				}
			}

			return found;
		}
	}
}
