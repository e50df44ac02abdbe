/*
 * Tests a drop-down list that builds each item's value by joining several data fields, which are
 * named comma-separated in DataValueField. It also formats each item's text through
 * DataTextFormatString. Each test configures the list, assigns a data source of Row objects and
 * calls DataBind before it reads Items, SelectedIndex or SelectedValue.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Design.Web.UI.Tables;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The designer's table pages (039): the drop-down whose value joins several fields of a row.
	/// </summary>
	public class DesignTablesTests
	{
		/// <summary>
		/// The data item whose property names appear in the lists' DataTextField and DataValueField
		/// strings.
		/// </summary>
		public sealed class Row
		{
			public int Id { get; set; }
			public int Version { get; set; }
			public string Name { get; set; }
		}

		[Fact]
		public void MultipleValuedDropDownListJoinsTheValueFieldsAndFormatsTheText()
		{
			var list = new MultipleValuedDropDownList
			{
				DataTextField = "Name",
				DataValueField = "Id,Version",
				DataTextFormatString = "Table {0}",
				DataSource = new List<Row> { new Row { Id = 5, Version = 2, Name = "Orders" }, new Row { Id = 6, Version = 1, Name = "Invoices" } }
			};

			list.DataBind();

			Assert.Equal(2, list.Items.Count);
			// For the first row, "Id,Version" takes 5 and 2 and joins them with a comma, giving
			// "5,2"; the text is "Orders" put into "Table {0}".
			Assert.Equal("5,2", list.Items[0].Value);
			Assert.Equal("Table Orders", list.Items[0].Text);
			Assert.Equal("6,1", list.Items[1].Value);
		}

		[Fact]
		public void MultipleValuedDropDownListKeepsTheSelectionItStillHasWhenItemsAreAppended()
		{
			var list = new MultipleValuedDropDownList { DataTextField = "Name", DataValueField = "Id,Version", AppendDataBoundItems = true };
			list.DataSource = new List<Row> { new Row { Id = 5, Version = 2, Name = "Orders" } };
			list.DataBind();
			list.SelectedValue = "5,2";

			// With AppendDataBoundItems set, the second bind adds "6,1" after the earlier "5,2"
			// item, so the earlier selection at index 0 survives.
			list.DataSource = new List<Row> { new Row { Id = 6, Version = 1, Name = "Invoices" } };
			list.DataBind();

			Assert.Equal(2, list.Items.Count);
			Assert.Equal(0, list.SelectedIndex);
			Assert.Equal("5,2", list.SelectedValue);
		}

		[Fact]
		public void MultipleValuedDropDownListKeepsTheSeparatorAfterAnEmptyFirstValue()
		{
			var list = new MultipleValuedDropDownList
			{
				DataTextField = "Name",
				DataValueField = "Name,Id",
				DataSource = new List<Row> { new Row { Id = 5, Version = 2, Name = "" } }
			};

			list.DataBind();

			// Name is empty, so the joined value still begins with the separator: "" then "," then
			// "5" gives ",5".
			Assert.Equal(",5", list.Items[0].Value);
		}
	}
}
