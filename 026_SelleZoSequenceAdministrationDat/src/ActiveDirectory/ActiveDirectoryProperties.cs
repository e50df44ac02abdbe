using System;
using System.Data;

namespace SelleZo.Sequence.Administration.Data.ActiveDirectory
{
	/// <summary>
	/// The directory-property rows that <c>spAdmin_UpdateADProperties</c> takes as its table-valued
	/// parameter <c>[dbo].[ADProperties]</c>; the columns keep the order of that table type.
	/// </summary>
	internal partial class ActiveDirectoryProperties : DataSet
	{
		internal sealed class tblADPropertiesDataTable : DataTable
		{
			public tblADPropertiesDataTable()
				: base("tblADProperties")
			{
				this.Columns.Add("fldPropName", typeof(string));
				this.Columns.Add("fldClassType", typeof(byte));
				this.Columns.Add("fldMultiValued", typeof(bool));
				this.Columns.Add("fldPropADSyntax", typeof(string));
				this.Columns.Add("fldPropSQLType", typeof(string));
			}

			public DataRow AddtblADPropertiesRow(string fldPropName, byte fldClassType, bool fldMultiValued, string fldPropADSyntax, string fldPropSQLType)
			{
				return this.Rows.Add(fldPropName, fldClassType, fldMultiValued, fldPropADSyntax, fldPropSQLType);
			}
		}
	}
}
