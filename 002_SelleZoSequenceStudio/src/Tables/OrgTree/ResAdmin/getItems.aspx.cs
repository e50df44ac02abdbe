/*
 * Answers an XML POST with id/name pairs for an employee drop-down. After checking the XSRF token,
 * it reads orgNum, isFiltered, Key (page number) and SearchValue from the request body. It then
 * calls one of two stored procedures chosen by isFiltered. Each result row is written as an <id>
 * element followed by a <firstname> element inside <root>, so clients must read them in pairs. An
 * isFiltered value other than "False" or "1" yields an empty root; any exception is logged.
 */
#region Using Directives

using System;
using System.Data.SqlClient;
using System.Xml;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Studio.BasePages;



#endregion

///This Class is generate the items in the drop down list for the Move User page
namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
	public class getItems : ObsSecuredPage
	{

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The token is checked before the body is read or a procedure runs.
			XsrfProtectionTokenValidator.Validate(Context);

			// The writer streams straight into the response, so elements go out as each row is
			// read.
			XmlTextWriter xtw = new XmlTextWriter(Response.Output);
			Response.ContentType = "text/xml";
			Response.Charset = "UTF-8";

			try 
			{
				xtw.WriteStartDocument(true);
				xtw.WriteStartElement("root");

				//Read input parameters from XML
				XmlDocument xmlIn = new XmlDocument();
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
				{
					xmlIn.Load(reader);
				}

				// A missing node makes InnerText throw, which the catch below logs.
				string orgID = xmlIn.SelectSingleNode("//orgNum").InnerText;
				if(xmlIn.SelectSingleNode("//isFiltered").InnerText == "False")
				{
					//Run the query
					string sqlQuery = "spOrg_GetComboFieldsManagers";
					//Check if search string is empty
					string query = xmlIn.SelectSingleNode("//SearchValue").InnerText;
					// An empty search term is sent to the procedure as a single double-quote
					// character rather than an empty string.
					if(query == string.Empty)
						query = "\"";

					SqlParameter[] sqlParams = new SqlParameter[3];
					sqlParams[0] = new SqlParameter("@PageNum", System.Data.SqlDbType.Int, 4);
					sqlParams[1] = new SqlParameter("@orgNum", System.Data.SqlDbType.NVarChar, 50);
					sqlParams[2] = new SqlParameter("@SearchValue", System.Data.SqlDbType.NVarChar, 50);

					string orgNum = xmlIn.SelectSingleNode("//orgNum").InnerText;
					// The Key text is given to an Int parameter, so a non-numeric value fails when
					// the procedure runs and is logged.
					sqlParams[0].Value = xmlIn.SelectSingleNode("//Key").InnerText;
					sqlParams[1].Value = orgNum;
					sqlParams[2].Value = query;

					using (SqlDataReader dr = Util.GetDataReader(sqlQuery, sqlParams))
					{
						string xmlNodeId = "id";
						string xmlNodeName = "firstname";

						while(dr.Read())
						{
							// Column 0 is written as the id and column 1 as the name, in row
							// order.
							xtw.WriteElementString(xmlNodeId, dr[0].ToString());
							xtw.WriteElementString(xmlNodeName, dr[1].ToString());
						}
					}
				}
				else if(xmlIn.SelectSingleNode("//isFiltered").InnerText =="1")
				{
					SqlParameter[] sqlParamWithoutRole = new SqlParameter[3];

					sqlParamWithoutRole[0] = new SqlParameter("@PageNum", System.Data.SqlDbType.Int, 4);
					sqlParamWithoutRole[1] = new SqlParameter("@OrgID", System.Data.SqlDbType.Int);
					sqlParamWithoutRole[2] = new SqlParameter("@SearchValue", System.Data.SqlDbType.NVarChar, 50);

					sqlParamWithoutRole[0].Value = xmlIn.SelectSingleNode("//Key").InnerText;
					sqlParamWithoutRole[1].Value = orgID;
					// Only this branch turns the "@!amp!@" token in the search text back into "&".
					sqlParamWithoutRole[2].Value = xmlIn.SelectSingleNode("//SearchValue").InnerText.Replace("@!amp!@","&");

					using(SqlDataReader dr = Util.GetDataReader("SPOrg_ComboEmpWithoutRoleInGroup", sqlParamWithoutRole))
					{
						const string xmlNodeId = "id";
						const string xmlNodeName = "firstname";

						while(dr.Read())
						{
							xtw.WriteElementString(xmlNodeId, dr[0].ToString());
							xtw.WriteElementString(xmlNodeName, dr[1].ToString());
						}
					}
				}
				// WriteEndDocument closes the still-open root element.
				xtw.WriteEndDocument();
            }
			catch(Exception exc)
            {
				// Output already written before the error stays in the response.
				Util.LogError(exc, "Tables/OrgTree/ResAdmin/getItems.aspx", "Page_Load");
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
