/*
 * Wraps a sequence of form data rows for use in expressions. Select projects one column's values.
 * OrderBy and OrderByDescending return new wrappers over the sorted sequence, so calls can be
 * chained. Last is named as the expression default member. Everything is deferred LINQ over scope,
 * so it runs only when enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Expressions.Compilation;


namespace SelleZo.Sequence.Forms {
	[ExpressionDefaultMember("Last")]
	public sealed class FormDataRowViewEnumerable : IEnumerable<FormDataRowView> {

		private IEnumerable<FormDataRowView> scope;

		internal FormDataRowViewEnumerable(IEnumerable<FormDataRowView> scope) {
			this.scope = scope;
		}
		
		[DataFieldExpressionNormalizer]
		public IEnumerable<object> Select(string column) {
			return scope.Select(dr => dr.Field(column));
		}

		[DataFieldExpressionNormalizer(true)]
		public FormDataRowViewEnumerable OrderBy(string column) {
			return new FormDataRowViewEnumerable(scope.OrderBy(dr => dr.Field(column)));
		}

		[DataFieldExpressionNormalizer(true)]
		public FormDataRowViewEnumerable OrderByDescending(string column) {
			return new FormDataRowViewEnumerable(scope.OrderByDescending(dr => dr.Field(column)));
		}
		
		internal FormDataRowView Last() {
			// LastOrDefault yields the type's default instead of throwing on an empty scope, and
			// it walks the whole sequence.
			return scope.LastOrDefault();
		}

		#region IEnumerable<FormDataRowView> Members

		public IEnumerator<FormDataRowView> GetEnumerator() {
			return scope.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion
	}
}
