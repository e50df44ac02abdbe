/*
 * Abstract base for list fields that persist two columns. The display text goes in DbFieldName, a
 * String of size 255, and the chosen key goes in DbSecondaryFieldName, an Int32 of size 4.
 * GetDbDataFields reports both columns, and CreateInstance returns a ListFieldInstance, which
 * loads and saves both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents an input field that can get data from various data sources.
	/// </summary>
	[Serializable]
	public abstract class ListField : DataBoundField
	{
		#region consts

		/// <summary>
		/// Size of the Int32 key column, not of the text column.
		/// </summary>
		protected const int ListDbFieldSize = 4;
		protected const string ListDbSecondaryFieldNameSuffix = ".value";

		public const string DefaultDataValueField = "fldId";

		#endregion

		#region critical bound data source properties

		public string DataTextField
		{
			get { return this.Get<string>("DataTextField"); }
			set { this.Set<string>("DataTextField", value); }
		}

		public string DataTextFormatString
		{
			get { return this.Get<string>("DataTextFormatString"); }
			set { this.Set<string>("DataTextFormatString", value); }
		}

		public string DataValueField
		{
			get { return this.Get<string>("DataValueField"); }
			set { this.Set<string>("DataValueField", value); }
		}

		public string DataSortField
		{
			get 
			{ 
				string sortField = this.Get<string>("DataSortField");
				// An unset or empty sort field falls back to DataTextField, so lists sort by their
				// displayed text.
				return String.IsNullOrEmpty(sortField) ? this.DataTextField : sortField;
			}
			set { this.Set<string>("DataSortField", value); }
		}

		#endregion
		
		#region advanced features of bound data source

		public int TableLink
		{
			get { return this.Get<int>("TableLink"); }
			set { this.Set<int>("TableLink", value); }
		}

		#endregion

		#region ctors

		protected ListField()
		{
		}

		#endregion

		#region db ridden props

		public virtual string DbSecondaryFieldName
		{
			get
			{
				// For example, a DbFieldName of city gives city.value.
				return this.DbFieldName + ListDbSecondaryFieldNameSuffix;
			}
		}

		public virtual DbType DbSecondaryFieldType
		{
			get { return this.Get<DbType>("DbSecondaryFieldType"); }
			set { this.Set<DbType>("DbSecondaryFieldType", value); }
		}

		public virtual int? DbSecondaryFieldSize
		{
			get { return this.Get<int?>("DbSecondaryFieldSize"); }
			set { this.Set<int?>("DbSecondaryFieldSize", value); }
		}

		#endregion

		#region methods

		protected override void OnCreated()
		{
			base.OnCreated();

			// Set after base initialisation, replacing column settings the base assigned.
			base.DbFieldType = DbType.String;
			base.DbFieldSize = 255;

			this.DbSecondaryFieldType = DbType.Int32;
			this.DbSecondaryFieldSize = ListDbFieldSize;
		}

		protected override IEnumerable<IDbDataField> GetDbDataFields()
		{
			IDbDataField field = this;

			// Both name arguments are the same string unless DbSecondaryFieldName is overridden,
			// and the key column shares the text column's nullability.
			IDbDataField secondaryField = new DbDataField(this.DbFieldName + ListDbSecondaryFieldNameSuffix, this.DbSecondaryFieldName, this.DbSecondaryFieldType, this.DbSecondaryFieldSize, this.DbFieldIsNullable);

			// The field itself comes first as the text column, followed by the key column.
			return new IDbDataField[] { field, secondaryField };
		}

		public override InputFieldInstance CreateInstance()
		{
			return new ListFieldInstance(this);
		}
		#endregion
	}
}
