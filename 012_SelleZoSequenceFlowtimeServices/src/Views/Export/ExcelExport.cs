/*
 * Reads the whole posted body as UTF-8 text, takes the JSON list request from it, widens that
 * request to a single page holding every matching row and fetches the rows from the service. It
 * then writes the visible data columns and those rows into an in-memory OpenXML workbook and hands
 * that stream to DownloadFileUtil. WriteWorkbook builds one sheet, with captions first and then
 * one row per item. ValueCell and TextCell decide how each value is stored in its cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.Flowtime.Services.Views.Export
{
	/// <summary>
	/// Exports a service's list to an Excel workbook: the request comes as the posted form's
	/// "request" value (or as the whole body) in JSON, every row it selects is read, and the
	/// visible data columns become the sheet's columns, their captions its first row.
	/// </summary>
	public static class ExcelExport
	{
		public static Stream DownloadExcelFile<T>(IGridService service, Stream data) where T : ListViewRequest
		{
			string body;
			// Disposing the reader also closes the incoming data stream, so the body must be fully
			// read here.
			using (var reader = new StreamReader(data, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			var form = HttpUtility.ParseQueryString(body);
			// A body that has no "request" form field is treated as the JSON request itself.
			var requestText = form["request"] ?? body;
			var fileName = form["fileName"];

			var request = DataContractJsonUtil.DataContractJsonDeserializer<T>(requestText);
			// Page 1 with a page size of Int32.MaxValue makes GetData return all selected rows in
			// one call.
			request.PageNum = 1;
			request.PageSize = Int32.MaxValue;

			// A null column set becomes empty; the same filtered list drives both the header and
			// every data row, so captions and values stay aligned.
			var columns = (service.GetColumns() ?? new ViewColumnsCollection()).OfType<DataViewColumn>().Where(c => c.Visible).ToList();
			var response = service.GetData(request);

			var stream = new MemoryStream();
			// A null response still yields a workbook with just the header row.
			WriteWorkbook(stream, columns, response == null ? Enumerable.Empty<ViewDataItem>() : response.Items);

			return DownloadFileUtil.DownloadExcelFile(String.IsNullOrEmpty(fileName) ? "Export" : fileName, stream);
		}

		internal static void WriteWorkbook(Stream stream, IList<DataViewColumn> columns, IEnumerable<ViewDataItem> items)
		{
			// The package is written into stream when the document is disposed at the end of this
			// block.
			using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
			{
				var workbookPart = document.AddWorkbookPart();
				workbookPart.Workbook = new Workbook();
				var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
				var sheetData = new SheetData();
				worksheetPart.Worksheet = new Worksheet(sheetData);

				var header = new Row();
				foreach (var column in columns)
				{
					header.Append(TextCell(column.UnsafeCaption));
				}
				sheetData.Append(header);

				foreach (var item in items)
				{
					var row = new Row();
					foreach (var column in columns)
					{
						// Each value is looked up in the item by the column's Name, in column
						// order.
						row.Append(ValueCell(item[column.Name], column.Format));
					}
					sheetData.Append(row);
				}

				var sheets = workbookPart.Workbook.AppendChild(new Sheets());
				// The sheet entry links to the worksheet part through its relationship id.
				sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Sheet1" });
				workbookPart.Workbook.Save();
			}
		}

		private static Cell ValueCell(object value, string format)
		{
			// Null and DBNull both become empty text cells rather than missing cells.
			if (value == null || Convert.IsDBNull(value))
				return TextCell(String.Empty);

			// Numeric values use invariant culture, so 1234.5 is stored as "1234.5" whatever the
			// server culture. Other types, such as dates, become text.
			if (value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal)
			{
				return new Cell
				{
					DataType = CellValues.Number,
					CellValue = new CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))
				};
			}

			var formattable = value as IFormattable;
			// The column format applies only to IFormattable values with a non-empty format. A
			// null provider means the current culture is used, so a DateTime with "yyyy-MM-dd"
			// gives text like "2000-01-31".
			return TextCell(formattable != null && !String.IsNullOrEmpty(format) ? formattable.ToString(format, null) : value.ToString());
		}

		private static Cell TextCell(string text)
		{
			// Inline strings keep each text in its own cell, so no shared string table is needed,
			// and null is stored as empty text.
			return new Cell
			{
				DataType = CellValues.InlineString,
				InlineString = new InlineString(new Text(text ?? String.Empty))
			};
		}
	}
}
