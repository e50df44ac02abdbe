/*
 * Answers a posted XML request asking whether a value exists in one of four fixed views. The
 * request supplies TableName, ColumnName and SearchValue. Table and column are checked against
 * fixed lists, while the value travels as a SQL parameter. The fldID found is returned as the text
 * of an IsOkay element under a root element. Any failure is logged and no XML is written.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.GlobalFunc
{
    public class CheckIfExist : ObsSecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set before the try, so the content type is XML even when a failure leaves the body
            // empty.
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            string PageName = string.Empty;

            try
            {
                

                #region Input

                //Grab the request xml
                XmlDocument RequestXML = new XmlDocument();

                using (var safeXmlReader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                {
                    RequestXML.Load(safeXmlReader);                    
                }

                // Each lookup takes the first element of that name anywhere in the document and
                // assumes it exists. A missing element makes SelectSingleNode return null,
                // InnerText then throws, and the catch logs it.
                string TableName = RequestXML.SelectSingleNode("//TableName").InnerText;

                string ColumnName = RequestXML.SelectSingleNode("//ColumnName").InnerText;

                string SearchValue = RequestXML.SelectSingleNode("//SearchValue").InnerText;

                //Verify table name since it can not be a parameter
                if (! TableName.Equals("viewComboEmpNew", StringComparison.OrdinalIgnoreCase)
                    && ! TableName.Equals("ViewEmpA", StringComparison.OrdinalIgnoreCase)
					&& ! TableName.Equals("ViewEmp", StringComparison.OrdinalIgnoreCase)
					&& ! TableName.Equals("viewDepts", StringComparison.OrdinalIgnoreCase))
                {
                    // The comparison ignores case, so viewemp passes, and the name then goes into
                    // the SQL exactly as it was sent.
                    throw new InvalidOperationException("TableName is invalid. Must be one of the following: viewComboEmpNew, ViewEmpA, ViewEmp, viewDepts.");
                }
                //Verify column name since it can not be a parameter
                if (!ColumnName.Equals("Employee_Name", StringComparison.OrdinalIgnoreCase) && !ColumnName.Equals("fldName", StringComparison.OrdinalIgnoreCase) && !ColumnName.Equals("EmpName", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("ColumnName is invalid. Must be one of the following: Employee_Name, fldName, EmpName.");
                }

                #endregion

                #region Process


                // Only table and column are concatenated, and both have passed the lists above.
                // TableName ViewEmp with ColumnName EmpName gives SELECT fldID FROM ViewEmp WHERE
                // EmpName = @SearchValue.
                string txtsql = "SELECT fldID FROM " + TableName + " WHERE " + ColumnName + " = @SearchValue ";

                PageName = "Page_Load\n Running query:\n" + txtsql;

                //Added the size to avoid the truncation warning.

                System.Data.SqlClient.SqlParameter searchValueParameter = new System.Data.SqlClient.SqlParameter("@SearchValue", SqlDbType.NVarChar, Util.NVARCHARMAX);

                searchValueParameter.Value = SearchValue;

                object IsOkay = Util.GetDataScalar(txtsql, CommandType.Text, searchValueParameter);

                #endregion

                #region Output

                XmlDocument ResponseXML = new XmlDocument();

                XmlNode RootNode = ResponseXML.CreateElement("root");

                XmlNode IsOkayNode = ResponseXML.CreateElement("IsOkay");

                RootNode.AppendChild(IsOkayNode);

                ResponseXML.AppendChild(RootNode);

                // A null or DBNull result becomes empty text, so an absent value gives an empty
                // IsOkay element and a fldID of 42 gives 42.
                IsOkayNode.InnerText = ((IsOkay==null || (DBNull.Value.Equals(IsOkay)))? string.Empty : IsOkay.ToString());

                // The response is written only after the whole document is built, so an exception
                // earlier on leaves the body empty.
                ResponseXML.Save(Response.OutputStream);

                #endregion
            }
            catch(Exception ex)
            {
                // Errors are logged rather than rethrown, so the client receives no XML instead of
                // an error page.
                Util.LogError(ex, "GlobalFunc/CheckIfExist.aspx", ex.Message);

            }
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    

        }
        #endregion
    }
}
