/*
 * Resolves a data source through a form field reference. It returns the referenced field's
 * DataSource when that field is a DataBoundField, and null otherwise. The constructors only pass a
 * Guid or string target id to FormFieldReference.
 */
using System;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;


namespace SelleZo.Sequence.Forms {
	[Serializable]
	public class FormFieldDataSourceResolver : FormFieldReference, IDataSourceResolver {
		#region Ctors

		public FormFieldDataSourceResolver() {
		}

		public FormFieldDataSourceResolver(Guid toId) : base(toId) {
		}

		public FormFieldDataSourceResolver(string toId) : base(toId) {
		}

		#endregion

		#region IDataSourceResolver Members

		public IDataSourceDefinition ResolveDataSource() {
			var dbBoundField = this.Field as DataBoundField;
			return (dbBoundField != null) ? dbBoundField.DataSource : null;
		}

		#endregion
	}
}
