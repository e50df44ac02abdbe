/*
 * Handles an XML POST that looks up an employee by exact name and returns the matching id. After
 * checking the XSRF token, it reads the SearchValue node from the request body and runs a
 * parameterized scalar query against ViewEmp. The reply is <root><IsOkay>…</IsOkay></root>, where
 * IsOkay holds the first matching fldID or is empty when there is no match. Any exception,
 * including a missing SearchValue node, is logged and leaves the reply body empty.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Xml;

using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Studio.BasePages;


namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class CheckIfExist : ObsSecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The token is checked before the request body is read or any query runs.
            XsrfProtectionTokenValidator.Validate(Context);

            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            string msg = string.Empty;
            try
            {
                //Generate XML document
                XmlDocument cmd_XML = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                {
                    cmd_XML.Load(reader);
                }

                string searchValue;
                // SelectSingleNode returns null when the node is absent; reading InnerText then
                // throws, and the catch below logs it.
                searchValue = cmd_XML.SelectSingleNode("//SearchValue").InnerText;

                //If the callback was to check if 'User already exist'
                String sqlQuery;
                object returnValue;


                sqlQuery = "SELECT fldID FROM ViewEmp WHERE Employee_Name = @SearchValue ";
                msg = "Page_Load\n Running query:\n" + sqlQuery;

                // The name is bound as a parameter rather than concatenated into the SQL text; its
                // size is Util.NVARCHARMAX.
                SqlParameter paramSearchValue = new SqlParameter("@" + "SearchValue", SqlDbType.NVarChar, Util.NVARCHARMAX);
                paramSearchValue.Value = searchValue;

                // A scalar query yields only the first column of the first row, so with duplicate
                // names one id is returned.
                returnValue = Util.GetDataScalar(sqlQuery, CommandType.Text, new SqlParameter[] { paramSearchValue });

                //Return result
                XmlDocument xmlOut = new XmlDocument();
                XmlNode root = xmlOut.CreateElement("root");
                XmlNode isOkayNode = xmlOut.CreateElement("IsOkay");
                root.AppendChild(isOkayNode);
                xmlOut.AppendChild(root);

                // Null (no row) and DBNull (a NULL column) both become an empty string; a found id
                // of 42 is sent as "42".
                isOkayNode.InnerText = returnValue==null || DBNull.Value.Equals(returnValue) ? string.Empty : returnValue.ToString();
                xmlOut.Save(Response.OutputStream);
            }
            catch (Exception exp)
            {
                // Nothing is written to the response here, so the caller receives an empty body.
                Util.LogError(exp, "GlobalFunc/CheckIfExist.aspx", exp.Message);
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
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
