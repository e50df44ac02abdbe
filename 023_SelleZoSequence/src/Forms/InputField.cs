namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Expressions;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Utility;

	/// <summary>	
	/// Represents an input (e.g. updatable) field in form.
	/// </summary>
	[Serializable]
	public abstract class InputField : FormField, IDbDataField, IDbDataFieldProvider, IInputField
	{
		/// <summary>
		/// Initializes a new instance of <see cref="InputField"/> class.
		/// </summary>
		protected InputField()
			: base()
		{ }

		/// <summary>
		/// Gets or sets the name of input field.
		/// </summary>
		public override string Name
		{
			// Renaming also seeds DbFieldName the first time, so a field gets a column name equal
			// to its name unless one was set explicitly before.
			get { return base.Name; }
			set
			{
				base.Name = value;

				// Only a null DbFieldName is replaced; once set, later renames leave the column
				// name unchanged, and an empty string counts as set.
				if (DbFieldName == null)
				{
					DbFieldName = value;
				}
			}
		}

		/// <summary>
		/// Provides access to a collection of validation rules.
		/// </summary>
		public FormFieldValidationRuleCollection ValidationRules
		{
			// Created on first access, so the getter never returns null and reading it adds the
			// collection to the stored state.
			get { return GetOrCreate<FormFieldValidationRuleCollection>("ValidationRules"); }
		}

		/// <summary> 
		/// Gets or sets default field value.
		/// </summary>
		[ExpressionValidation(IsRequired = false, UseTypeConvert = false)]		
		public SqExpression DefaultValue
		{
			get { return Get<SqExpression>("DefaultValue"); }
			set { Set("DefaultValue", value); }
		}

		/// <summary> 
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field value is required.
		/// </summary>
		public bool IsRequired
		{
			get { return Get<bool>("IsRequired"); }
			set { Set("IsRequired", value); }
		}

		/// <summary> 
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field value can be overwritten.
		/// </summary>
		public bool IsOverwritable
		{
			get { return Get<bool>("IsOverwritable"); }
			set { Set("IsOverwritable", value); }
		}

		/// <summary> 
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field value can be updated.
		/// </summary>
		public bool IsUpdatable
		{
			get { return Get<bool>("IsUpdatable"); }
			set { Set("IsUpdatable", value); }
		}

		/// <summary> 
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field value can be duplicated.
		/// </summary>
		public bool IsDuplicatable
		{
			get { return Get<bool>("IsDuplicatable"); }
			set { Set("IsDuplicatable", value); }
		}

		/// <summary>
		/// Gets or sets a <see cref="System.Boolean"/> value indicating whether the field
		/// should convert empty string to <see cref="System.String"/> null value when
		/// pulling the data from the html.
		/// </summary>
		public virtual bool ConvertEmptyStringToNull
		{
			// Defaults to true when never set, so empty strings coming from the html are stored as
			// null unless a field turns this off.
			get { return Get<bool>("ConvertEmptyStringToNull", true); }
			set { Set("ConvertEmptyStringToNull", value); }
		}

		/// <summary>
		/// The column name doubles as the field id, so two fields with the same DbFieldName give
		/// the same id.
		/// </summary>
		string IDbDataField.DbFieldId
		{
			get { return this.DbFieldName; }
		}

		string IDbDataField.DbFieldName
		{
			get { return this.DbFieldName; }
		}

		DbType IDbDataField.DbFieldType
		{
			get { return this.DbFieldType; }
		}

		int? IDbDataField.DbFieldSize
		{
			get { return this.DbFieldSize; }
		}

		object IDbDataField.DbFieldDefaultValue
		{
			// Input fields never report a column default value.
			get { return null; }
		}

		bool IDbDataField.DbFieldIsNullable
		{
			get { return this.DbFieldIsNullable; }
		}

		/// <summary> 
		/// Gets or sets the field name in data source.
		/// </summary>
		[SelleZo.Sequence.ComponentModel.SystemFieldWithUpdateableFlagValidation]
		public virtual string DbFieldName
		{
			get { return Get<string>("DbFieldName"); }
			set { Set("DbFieldName", value); }
		}

		/// <summary> 
		/// Gets or sets the field database type.
		/// </summary>
		public virtual DbType DbFieldType
		{
			get { return Get<DbType>("DbFieldType"); }
			set { Set("DbFieldType", value); }
		}

		/// <summary> 
		/// Gets or sets the field database type size.
		/// </summary>
		public virtual int? DbFieldSize
		{
			get { return Get<int?>("DbFieldSize"); }
			set { Set("DbFieldSize", value); }
		}

		/// <summary>
		/// Gets a <see cref="System.Boolean"/> value indicating whether the field
		/// in the database is nullable.
		/// </summary>
		/// <value>
		/// Always returns true and cannot be changed.
		/// </value>
		[SelleZo.Sequence.ComponentModel.NonPersistable]
		public virtual bool DbFieldIsNullable
		{
			// The setter ignores the value, so the field always reports a nullable column.
			get { return true; }
			set { }
		}

		/// <summary>
		/// Creates a new instance of <see cref="InputFieldInstance"/> class.
		/// </summary>
		/// <returns></returns>
		public virtual InputFieldInstance CreateInstance()
		{
			return new InputFieldInstance(this);
		}		

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
            // Falls back to DbFieldName when Name is null or empty, so the output still identifies
            // the field.
            return string.Format("{0}, {1}, {2}", this.GetType(), this.Id, string.IsNullOrEmpty(Name) ? DbFieldName : Name);
		}

		/// <summary>
		/// Invoked when the current instance of <see cref="InputField"/> is created.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();

			// New input fields start enabled, duplicatable and updatable; IsRequired and
			// IsOverwritable keep their stored defaults.
			this.IsDisabled = false;
			this.IsDuplicatable = true;
			this.IsUpdatable = true;
		}

		/// <summary>
		/// Gets a list of <see cref="IDbDataField"/>.
		/// </summary>
		/// <returns>
		/// List of <see cref="IDbDataField"/>.
		/// </returns>
		protected virtual IEnumerable<IDbDataField> GetDbDataFields()
		{
			// A single-column field reports only itself; subclasses that map to more columns
			// override this.
			return new IDbDataField[] { this };
		}

		#region IDbDataFieldProvider
		/// <summary>
		/// Gets a list of <see cref="IDbDataField"/>.
		/// </summary>
		/// <returns>
		/// List of <see cref="IDbDataField"/>.
		/// </returns>
		IEnumerable<IDbDataField> IDbDataFieldProvider.GetFields()
		{
			return GetDbDataFields();
		}
		#endregion
	}
}
