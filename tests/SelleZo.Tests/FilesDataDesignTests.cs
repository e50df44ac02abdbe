/*
 * Two tests check the file data designer's settings. The first writes a semicolon-separated CSV to
 * a fresh temporary folder, describes its three fields with a boolean converter and a date
 * converter, and points a file data source at that folder and file name. It then executes the
 * source and checks the rows of the returned table. The second builds a grid row whose source
 * order box is empty and runs the spreadsheet fields editor's extraction on it, then checks that
 * the field's index is unchanged.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files.Data;
using SelleZo.Sequence.Files.Data.Csv;
using Xunit;

namespace SelleZo.Tests
{
	// The file data designer (043): the CSV file data source it edits reads the file it names, with the
	// field kinds and format converters its field and advanced option pages set.
	public class FilesDataDesignTests
	{
		[Fact]
		public void CsvFileDataSourceReadsTheFileTheTestWrites()
		{
			// A GUID in "N" form gives each run its own folder name.
			var folder = Path.Combine(Path.GetTempPath(), "sz-files-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				// A header row and two data rows; with FirstRowContainsHeaders the header is not
				// counted, which gives the two rows asserted below.
				File.WriteAllText(Path.Combine(folder, "orders.csv"), "Name;Paid;Shipped\nSmith;Y;2024/02/29\nDoe;N;2023/12/01\n");

				var definition = new CsvFileDefinition { FirstRowContainsHeaders = true, Culture = CultureInfo.GetCultureInfo("en-US") };
				definition.FieldDelimiters.Add(new CsvFieldDelimiter(CsvFieldDelimiterType.Semicolon));
				definition.Fields.Add(new CsvFieldDefinition("Name", 0) { FieldType = FieldTypeKind.String });
				// What the true/false and date advanced option pages set on a field.
				definition.Fields.Add(new CsvFieldDefinition("Paid", 1) { FieldType = FieldTypeKind.Bool, FromConverter = new StringToBooleanConverter { TrueValue = "Y", FalseValue = "N" } });
				definition.Fields.Add(new CsvFieldDefinition("Shipped", 2) { FieldType = FieldTypeKind.Date, FromConverter = new StringToDateTimeConverter { CustomFormat = "yyyy/MM/dd" } });

				var dataSource = new FileDataSourceDefinition
				{
					Name = "Orders",
					FileDefinition = definition,
					RelativePath = SqExpression.String(folder),
					FileName = SqExpression.String("orders.csv")
				};

				// Execute returns an object, so the result is cast to DataTable to read rows by
				// field name.
				var table = (DataTable)dataSource.GetExecutor().Execute();

				Assert.Equal(2, table.Rows.Count);
				Assert.Equal("Smith", table.Rows[0]["Name"]);
				Assert.Equal(true, table.Rows[0]["Paid"]);
				Assert.Equal(false, table.Rows[1]["Paid"]);
				// The "yyyy/MM/dd" format parses "2023/12/01" into this value at midnight.
				Assert.Equal(new DateTime(2023, 12, 1), table.Rows[1]["Shipped"]);
			}
			finally
			{
				// The folder is deleted recursively in finally, so it goes even when an assertion
				// fails.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ClearedSourceOrderBoxKeepsTheSpreadsheetFieldsIndex()
		{
			var row = new SelleZo.Rad.Web.UI.GridDataItem(null, 0, SelleZo.Rad.Web.UI.GridItemType.Item);
			var cell = new System.Web.UI.WebControls.TableCell();
			row.Cells.Add(cell);
			// An empty Text stands for a source order box the user cleared.
			cell.Controls.Add(new SelleZo.Rad.Web.UI.RadNumericTextBox { ID = "SourceOrderTextBox", Text = "" });
			cell.Controls.Add(new System.Web.UI.WebControls.HiddenField { ID = "AdvancedOptionsObjectHiddenField" });
			var editor = new SpreadsheetFieldsEditor();

			editor.Extract(row);

			// The field starts with SourceIndex 4, so this shows that an empty box leaves the
			// index as it was.
			Assert.Equal(4, editor.Field.SourceIndex);
		}

		/// <summary>
		/// The subclass supplies one fixed field through GetFields and exposes the protected
		/// ExtractSpecificItems to the test.
		/// </summary>
		sealed class SpreadsheetFieldsEditor : SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.OpenXml.OpenXmlFileDataSourceFieldsEditor
		{
			public readonly SelleZo.Sequence.Files.Data.OpenXml.OpenXmlFieldDefinition Field = new SelleZo.Sequence.Files.Data.OpenXml.OpenXmlFieldDefinition("Amount") { SourceIndex = 4 };

			protected override System.Collections.Generic.List<SelleZo.Sequence.Files.Data.OpenXml.OpenXmlFieldDefinition> GetFields()
			{
				return new System.Collections.Generic.List<SelleZo.Sequence.Files.Data.OpenXml.OpenXmlFieldDefinition> { Field };
			}

			public void Extract(SelleZo.Rad.Web.UI.GridDataItem row)
			{
				ExtractSpecificItems(row);
			}
		}
	}
}
