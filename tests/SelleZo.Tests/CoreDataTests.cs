/*
 * Checks core data types in isolation: relation filters grouping conditions, row views reading
 * null, and form instances keeping rows and running validation rules. It also covers a validation
 * collection that throws on errors and type bindings surviving an XML round trip. NewForm builds
 * the form that the two form tests share.
 */
using System;
using System.Data;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Forms;
using Xunit;

namespace SelleZo.Tests
{
	public class CoreDataTests
	{
		/// <summary>
		/// A plain two-property class for the binding test; Quantity gets an expression and Note is
		/// left unset.
		/// </summary>
		public sealed class Order
		{
			public int Quantity { get; set; }
			public string Note { get; set; }
		}

		/// <summary>
		/// One text field, Code, whose rule accepts only upper-case letters, e.g. "ABC" passes and
		/// "abc1" fails with "letters only".
		/// </summary>
		static Form NewForm(bool isMultiple)
		{
			var form = new Form { IsMultiple = isMultiple };
			var field = new TextBoxField { Name = "Code" };
			field.ValidationRules.Add(new RegularExpressionValidationRule { RegularExpression = "^[A-Z]+$", Message = "letters only" });
			form.Fields.Add(field);
			return form;
		}

		[Fact]
		public void RelationFilterGroupsConditionsByRelation()
		{
			var filter = new DbDataSourceRelationExecutionFilter();
			filter.Add("Customer", "fldId", 7);
			filter.Add("Customer", "fldName", "x", DbComparisonOperator.Like);

			// Both conditions sit under the one relation key, so the filter has one group of two;
			// Add without an operator uses Equals.
			var items = filter["Customer"].ToList();
			Assert.Single(filter);
			Assert.Equal(2, items.Count);
			Assert.Equal(DbComparisonOperator.Equals, items[0].ComparisonOperator);
			Assert.Equal(7, items[0].ColumnValue);
		}

		[Fact]
		public void TableRowViewReadsNullForDbNullAndMissingColumns()
		{
			var table = new DataTable();
			table.Columns.Add("fldName", typeof(string));
			table.Rows.Add(DBNull.Value);
			var row = (DbTableDataRowView)table.DefaultView[0];

			// A DBNull cell reads as null, and Field on a column the table lacks returns null
			// instead of throwing.
			Assert.Null(row["fldName"]);
			Assert.Null(row.Field("fldOther"));
		}

		[Fact]
		public void SingleFormInstanceKeepsOnlyItsFirstRow()
		{
			// A form that isn't multiple keeps only its first row, so the second NewRow adds
			// nothing. The field is found by 'code' although it is named Code.
			var instance = new FormInstance(NewForm(false));
			var first = instance.NewRow();
			instance.NewRow();

			Assert.Single(instance.Rows);
			Assert.Same(first, instance.Rows[0]);
			Assert.NotNull(first["code"]);
		}

		[Fact]
		public void FormInstanceValidationReportsFailedRules()
		{
			var instance = new FormInstance(NewForm(true));
			instance.NewRow()["Code"].Value = "ABC";
			instance.NewRow()["Code"].Value = "abc1";

			// Only the second row fails the rule, so exactly one error is reported.
			var result = instance.Validate();

			Assert.True(result.HasErrors);
			Assert.Single(result.Errors);
			Assert.Equal("letters only", result.Errors[0].ErrorText);
		}

		[Fact]
		public void ThrowingValidationCollectionKeepsInformation()
		{
			// With true, the collection throws on adding an Error-level entry but keeps
			// Information entries.
			var errors = new ValidationErrorCollection(true);
			errors.Add(new ValidationError("note", ValidationErrorLevel.Information, null, "Form1", null));

			Assert.Single(errors);
			Assert.Throws<ValidationException>(() => errors.Add(new ValidationError("bad", ValidationErrorLevel.Error, null, "Form1", null)));
		}

		[Fact]
		public void TypeBindingKeepsMemberExpressionsThroughXml()
		{
			var binding = (TypeTypeBinding)Binding.CreateType(typeof(Order), null);
			binding.IsNull = false;
			binding.Members.Single(m => m.Name == "Quantity").TypeBinding.Value = "2 + 3";

			// Loading from the XML restores IsNull and the member expression; Note, never set,
			// still reads as null.
			var loaded = (TypeTypeBinding)Binding.CreateType(typeof(Order), null, binding.ToXml());

			Assert.False(loaded.IsNull);
			Assert.Equal("2 + 3", loaded.Members.Single(m => m.Name == "Quantity").TypeBinding.Value);
			Assert.True(loaded.Members.Single(m => m.Name == "Note").TypeBinding.IsNull);
		}
	}
}
