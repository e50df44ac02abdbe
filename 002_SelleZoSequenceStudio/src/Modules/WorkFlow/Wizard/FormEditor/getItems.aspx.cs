/*
 * Answers a posted XML request with an XML list of key and name pairs for a paged combo lookup.
 * Page_Load parses the request body and checks the table name and the caller's rights. It then
 * branches on isFiltered to either GetDataForCombo or GetDataForFilteredCombo. Each returned row
 * becomes an fldId element and an Employee_Name element under root. Failures are logged and no
 * further rows are written.
 */
using System;
using System.Data;
using System.Xml;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public class getItems : AdministrationSecuredPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			using (XmlTextWriter xmlWriter = new XmlTextWriter(Response.Output))
			{
				// Both are set before anything is written, so the output goes out as UTF-8
				// text/xml.
				Response.ContentType = "text/xml";
				Response.Charset = "UTF-8";

				try
				{
					var doc = new XmlDocument();
					using(var xmlReader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
						doc.Load(xmlReader);
					// A request without a TableName node throws here and lands in the outer catch,
					// which only logs.
					string tableName = doc.SelectSingleNode("//TableName").InnerText;	
					//get user's admin/developer rights
					if (tableName == "ViewEmpA" || tableName == "ViewEmp" || IsAdminOrDeveloper())
					{
						// When none of the three conditions holds, nothing is written and the
						// response body stays empty.
						xmlWriter.WriteStartDocument(true);
						xmlWriter.WriteStartElement("root"); 

						// Only the exact text False selects the unfiltered branch, and any other
						// value, such as false, takes the filtered one.
						if (doc.SelectSingleNode("//isFiltered").InnerText == "False")
						{
							string columnName = doc.SelectSingleNode("//ColumnName").InnerText;
							string columnValue = doc.SelectSingleNode("//ColumnValue").InnerText;
							string searchValue = doc.SelectSingleNode("//SearchValue").InnerText;

							// An empty ColumnName defaults to fldId, which is the only value the
							// checks below accept.
							if (columnName == string.Empty)
								columnName = "fldId";
							
							// Non-numeric paging values make Convert.ToInt32 throw into the outer
							// catch.
							int pageSize = Convert.ToInt32(doc.SelectSingleNode("//PageSize").InnerText);
							int pageNum = Convert.ToInt32(doc.SelectSingleNode("//PageNum").InnerText); ;

							// Captured before the names are overwritten below, so the service
							// receives the request's own casing.
							string fieldKey = columnName;
							string fieldValue = columnValue;

							int empId = 0, iActId = 0;
							// EmpId is read only when IActId is present and must then exist too;
							// otherwise both stay 0.
							if (doc.SelectSingleNode("//IActId") != null)
							{
								empId = Convert.ToInt32(doc.SelectSingleNode("//EmpId").InnerText);
								iActId = Convert.ToInt32(doc.SelectSingleNode("//IActId").InnerText);
							}
							// for dynamic tables from the UI is combo we must check all the params!
							// for sql injection protection
							if (!tableName.Equals("ViewEmpA", StringComparison.OrdinalIgnoreCase))
							{
								// These throws reach the outer catch: the error is logged and the
								// root element already started receives no rows.
								throw new InvalidOperationException("TableName is invalid. Must be ViewEmpA.");
							}
							if (!columnName.Equals("fldId", StringComparison.OrdinalIgnoreCase))
							{
								throw new InvalidOperationException("ColumnName is invalid. Must be fldId.");
							}
							if (!columnValue.Equals("Employee_Name", StringComparison.OrdinalIgnoreCase))
							{
								throw new InvalidOperationException("ColumnName is invalid. Must be Employee_Name.");
							}
							using (IDataReader reader = Global.Engine.GetService<IAdministrationService>().GetDataForCombo(pageSize, pageNum, tableName, fieldKey, fieldValue, searchValue, empId, iActId))
							{
								// Reset to fixed casing so the output element names never vary: a
								// request with FLDID passes the case-insensitive check, but its
								// rows are still written as fldId.
								columnName = "fldId";
								columnValue = "Employee_Name";
								//Read all fields and create XML
								while (reader.Read())
								{
									// Column 0 of each row is written as the key and column 1 as
									// the display value.
									xmlWriter.WriteElementString(columnName, reader[0].ToString());
									xmlWriter.WriteElementString(columnValue, reader[1].ToString());
								}
							}
						}
						else
						{
							string columnName = doc.SelectSingleNode("//ColumnName").InnerText;
							string columnValue = doc.SelectSingleNode("//ColumnValue").InnerText;
							string searchValue = doc.SelectSingleNode("//SearchValue").InnerText;

							if (columnName == string.Empty)
								columnName = "fldId";
							// FilterValue and FilterColumn must exist here, or the missing node
							// throws into the outer catch.
							string filterValue = doc.SelectSingleNode("//FilterValue").InnerText;
							string filterColumn = doc.SelectSingleNode("//FilterColumn").InnerText;

							// In the filtered branch, ColumnValue holds a number, the column order
							// that the filtered lookup takes, and not a column name.
							int iActId = Convert.ToInt32(columnValue);

							int pageSize = Convert.ToInt32(doc.SelectSingleNode("//PageSize").InnerText);
							int pageNum = Convert.ToInt32(doc.SelectSingleNode("//PageNum").InnerText);;
						    // Everything inside, the validation throws included, is caught and
						    // dropped without logging. A rejected or failed filtered lookup
						    // therefore returns root with whatever rows were written before the
						    // failure.
						    try
						    {
						        // for dynamic tables from the UI is combo we must check all the params!
						        // for sql injection protection
						        if (!tableName.Equals("ViewEmpA", StringComparison.OrdinalIgnoreCase))
						        {
						            throw new InvalidOperationException("TableName is invalid. Must be ViewEmpA.");
						        }
						        // ColumnValue is not checked here because in this branch it holds
						        // the number already parsed into iActId.
						        if (!columnName.Equals("fldId", StringComparison.OrdinalIgnoreCase))
						        {
						            throw new InvalidOperationException("ColumnName is invalid. Must be fldId.");
						        }
						        columnName = "fldId";
						        columnValue = "Employee_Name";
						        using (IDataReader reader = Global.Engine.GetService<IAdministrationService>().GetDataForFilteredCombo(filterValue, filterColumn, iActId, tableName, pageSize, pageNum, searchValue))
						        {
						                //Read all fields and create XML
						                while (reader.Read())
						                {
						                    xmlWriter.WriteElementString(columnName, reader[0].ToString());
						                    xmlWriter.WriteElementString(columnValue, reader[1].ToString());
						                }
						        }
						    }
						    catch
						    {
						    }
						}

						// Closes root and the document, and is reached only when nothing escaped
						// to the outer catch.
						xmlWriter.WriteEndDocument();
					}
				}
				catch (Exception ex)
				{
					Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/getItems.aspx", "Page_Load");
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Any logged-in user reaches Page_Load, and the table and rights check inside it then
		/// narrows what is returned.
		/// </summary>
		protected override bool IsAccessAllowed()
		{
			return IsLoggedIn();
		}

		private void InitializeComponent()
		{
		}
	}
}
