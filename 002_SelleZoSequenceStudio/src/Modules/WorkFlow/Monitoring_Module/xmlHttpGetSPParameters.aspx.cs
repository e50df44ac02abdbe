/*
 * Serves XML to client script in three modes chosen by the query string. With toValid=true it
 * reads a posted procedure name and parameter records, allows only names starting with spCharts_
 * or spm, converts date values, runs the procedure and reports NotValid 1 (ran), 2 (a value is
 * empty, not run) or 0 (error) with a message. With Fill=1, FillDD returns value/text pairs from a
 * named table. Otherwise Page_Load stores the posted fields SPName, spNameOld and showWf, gets the
 * procedure's parameters from BuildCommand, may prepend @twfGuid, and appends a ParamsList from
 * xmlParametersFromList. That method relies on those fields and on GetParamtersOfSP, which sets
 * doc and addWfId, so it must run after they are assigned.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Web.Extensions;
using SelleZo.Sequence.Globalization;
using CommandBuilder = SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls.CommandBuilder;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module
{
    /// <summary>
    /// Summary description for xmlHttpGetSPParameters.
    /// </summary>
    public partial class xmlHttpGetSPParameters : MonitoringBasePage
    {
        /// <summary>
        /// Procedure name the client had before; per-parameter settings are listed only when it
        /// equals SPName ignoring case.
        /// </summary>
        private string spNameOld;
        private string SPName;
        private string showWf;
        /// <summary>
        /// Receives the document that CommandBuilder.BuildCommand outputs in GetParamtersOfSP.
        /// </summary>
        protected XmlDocument doc;
        /// <summary>
        /// Set by GetParamtersOfSP when showWf is "true"; xmlParametersFromList then shifts caption
        /// indexes by one.
        /// </summary>
        private bool addWfId;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Every mode writes an XML body.
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            XmlDocument parametersMonitoring = null;
            XmlDocument requestDOM = new XmlDocument(); // request XML document

            string xmlParameters = null;

            if ((Request.QueryString["toValid"]) == "true")
            {
                string NotValid = "";
                string NotValidSPMessage = string.Empty;
                // Becomes 1 if any posted parameter value is empty, which stops the procedure from
                // running.
                int noDefVal = 0;
                #region If there was a button clicked;

                try // in load XML to DOM
                {
                    string sp;
                    XmlNodeList parameters;
                    SqlParameter[] paramList;
                    // The request body is parsed with the project's XmlReaderUtil reader rather
                    // than being loaded directly.
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                    {
                        requestDOM.Load(reader);
                    }
                    // A missing spName node makes InnerText throw, and the outer catch reports
                    // NotValid 0.
                    sp = requestDOM.SelectSingleNode("//spName").InnerText; // Get the SP into String
                    parameters = requestDOM.SelectNodes("//spParameter"); // Get the SP parameters into array of parameter records
                    paramList = new SqlParameter[parameters.Count];
                    // Only procedures whose names start with spCharts_ or spm, in any case, are
                    // run; any other name throws and is reported as NotValid 0.
                    if (!sp.StartsWith("spCharts_", StringComparison.OrdinalIgnoreCase) && !sp.StartsWith("spm", StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException(string.Format("The stored procedure '{0}' is not valid.", sp));


                    for (int i = 0; i < parameters.Count; i++)
                    {
                        XmlNode currentParameter = parameters[i];

                        // Child nodes are read by position, so each spParameter must list name,
                        // type and value in that order.
                        string name = currentParameter.ChildNodes[0].InnerText; // parameter name
                        // Type names match DbType members in any case; an unknown name throws and
                        // is reported as NotValid 0.
                        DbType type = (DbType)Enum.Parse(typeof(DbType), currentParameter.ChildNodes[1].InnerText, true); // parameter type
                        string val = currentParameter.ChildNodes[2].InnerText; // parameter value
                        if (val == string.Empty)
                            noDefVal = 1;

                        if (type == DbType.Date || type == DbType.DateTime || type == DbType.DateTime2 || type == DbType.DateTimeOffset)
                        {
                            try
                            {
                                DateTime d = DateTime.MinValue;
                                // If parsing fails, d stays DateTime.MinValue and the parameter is
                                // sent as NULL; an empty value does the same.
                                DateTime.TryParse(val, GlobalizationInfo.Current.Culture, System.Globalization.DateTimeStyles.AssumeLocal, out d);
                                if (d == DateTime.MinValue)
                                {
                                    paramList[i] = new SqlParameter(name, DBNull.Value);
                                }
                                else
                                {
                                    paramList[i] = new SqlParameter(name, d);
                                }
                            }
                            catch (Exception) // throw a custom exception.
                            {
                                throw new InvalidCastException(string.Format("Cannot convert '{0}' to 'datetime'", val));
                            }
                        }
                        else
                        {
                            // Non-date values are passed as strings, whatever their declared type.
                            paramList[i] = new SqlParameter(name, val);
                        }
                    }
                    #region Try to execute the SP

                    try
                    {
                        // NotValid "2" returns without running the procedure.
                        if (noDefVal == 1)
                        {
                            NotValid = "2";   // Default value is required
                            NotValidSPMessage = "Default value is required ";
                        }
                        else
                        {
                            // The procedure is actually run; NotValid "1" means only that the call
                            // did not throw.
                            int rowAffected = Util.GetDataNonQuery(sp, paramList);
                            NotValid = "1"; // no problem in invoking the SP
                        }
                    }
                    #region SP Error
                    catch (Exception error)
                    {
                        // Execution errors return the database message with NotValid "0".
                        NotValidSPMessage = error.Message.ToString();
                        NotValid = "0"; // there is a problem in invoking the SP
                    }
                    #endregion
                    #endregion
                }
                #region XmlDataLoad Error
                catch (Exception error)
                {
                    NotValidSPMessage = error.Message.ToString();
                    NotValid = "0"; // there is a problem in invoking the SP
                }
                #endregion

                // The response is always a root holding the NotValid code and the message.
                Response.Write("<root><NotValid>" + NotValid + "</NotValid><NotValidSPMessage>" + NotValidSPMessage + "</NotValidSPMessage></root>");

                #endregion If there was a button clicked;
            }
            else if ((Request.QueryString["Fill"]) == "1")
            {
                #region Fill dropdown list

                // FillDD writes the whole response itself.
                FillDD();
                #endregion Fill dropdown list
            }
            else
            {
                #region Get SP's parameters
                try
                {
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                    {
                        requestDOM.Load(reader);
                    }
                    // All five elements are required; a missing one throws, is only logged, and
                    // nothing is written to the response.
                    showWf = requestDOM.SelectSingleNode("//showWf").InnerText;
                    SPName = requestDOM.SelectSingleNode("//SPName").InnerText;
                    string FieldId = requestDOM.SelectSingleNode("//FieldId").InnerText;
                    object ChartId = requestDOM.SelectSingleNode("//ChartId").InnerText;
                    spNameOld = requestDOM.SelectSingleNode("//spNameOld").InnerText;

                    // Same name rule as in validation mode, applied before the procedure's
                    // parameters are requested.
                    if (!SPName.StartsWith("spCharts_", StringComparison.OrdinalIgnoreCase) && !SPName.StartsWith("spm", StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException(string.Format("The stored procedure '{0}' is not valid.", SPName));

                    //get the sp's parameters.
                    SqlCommand sqlCommand = null;
                    // BuildCommand returns the command with its derived parameters and fills
                    // xmlParameters with their Name/Type/Value XML.
                    sqlCommand = BuildCommand(SPName, FieldId, out xmlParameters, out parametersMonitoring);
                    // Never reassigned, so the CDATA message below is always empty in this mode.
                    string parameterValue = string.Empty;
                    // Searches the derived parameters for @twfGuid, ignoring case; reaching the
                    // end of the loop means it is absent.
                    if (showWf == "true")
                    {
                        int index;
                        for (index = 0; index < sqlCommand.Parameters.Count; index++)
                        {
                            if (sqlCommand.Parameters[index].ParameterName.ToLower() == "@twfguid")
                            {
                                break;
                            }
                        }
                        if (index == sqlCommand.Parameters.Count)
                        {
                            // The added element opens a new Parameters root and puts @twfGuid
                            // first, with type guid and empty Size and Value.
                            string xm = "<Parameters><Parameter><Name>@twfGuid</Name><Type>guid</Type><Size/><Value/></Parameter>";
                            // With no other parameters the new root is closed at once.
                            if (index == 0)
                                xm = xm + "</Parameters>";
                            else
                            {
                                // Drops the 12-character "<Parameters>" opening tag and appends
                                // the rest; "<Parameters><Parameter>…</Parameters>" keeps
                                // "<Parameter>…</Parameters>" after the added element.
                                int len = xmlParameters.Length - 12;
                                string xc = xmlParameters.Substring(12, len);
                                xm = xm + xc;
                            }
                            xmlParameters = xm;
                        }



                    }

                    // pass the parameters to client-side
                    string list = string.Empty;
                    list = xmlParametersFromList(ChartId);
                    // Final shape: root holding NotValidSPMessage, the Parameters element and the
                    // ParamsList element.
                    xmlParameters = string.Format("<root><NotValidSPMessage><![CDATA[{0}]]></NotValidSPMessage>{1}{2}</root>", parameterValue, xmlParameters, list);

                    Response.Write(xmlParameters);
                }
                #region Attempt to invoke the SP error
                catch (Exception error)
                {
                    Util.LogError(error, "Modules/WorkFlow/Monitoring Module/xmlHttpGetSPParameters.aspx", "Page_Load");
                }
                #endregion
                #endregion Get Sp's parameters
            }
        }

        /// <summary>
        /// this function fill the dropdown list.
        /// </summary>
        private void FillDD()
        {
            // Reads ColumnName, which is passed as the table name, and ColumnValue, the column
            // shown as text, then lists every row as a value element followed by a text element
            // directly under root.
            string xml;
            XmlDocument doc = new XmlDocument(); // request XML document
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
            {
                doc.Load(reader);
            }
            string columnName = doc.SelectSingleNode("//ColumnName").InnerText;
            string columnValue = doc.SelectSingleNode("//ColumnValue").InnerText;
            xml = "<?xml version='1.0' encoding='UTF-8' standalone='yes' ?><root>";
            try
            {
                string spName;
                spName = "spDev_GetAllFromSelectedTable";


                SqlDataReader sqlReader = null;
                SqlParameter[] parameters = new SqlParameter[1];
                // The table name is sent as nvarchar(50).
                parameters[0] = new SqlParameter("@tableName", SqlDbType.NVarChar, 50);
                parameters[0].Value = columnName;
                sqlReader = Util.GetDataReader(spName, parameters);

                using (sqlReader)
                {
                    while (sqlReader.Read())
                    {
                        // A ColumnValue missing from the result throws; the catch closes root, so
                        // rows already written are still returned.
                        ListItem opt = new ListItem(sqlReader[columnValue].ToString());

                        int index;
                        // The value comes from a column named fldid in any case when one exists,
                        // otherwise from the shown text.
                        for (index = 0; index < sqlReader.FieldCount; index++)
                        {
                            if (sqlReader.GetName(index).ToLower() == "fldid")
                            {
                                opt.Value = sqlReader[index].ToString();
                                break;
                            }
                        }
                        if (index == sqlReader.FieldCount)//not found fldid
                        {
                            opt.Value = sqlReader[columnValue].ToString();//display value

                        }

                        // Both strings are escaped, so a row fldId 7 with text "A&B" gives
                        // <value>7</value><text>A&amp;B</text>.
                        xml += "<value>"+ System.Security.SecurityElement.Escape(opt.Value) + "</value>";
                        xml += "<text>"+ System.Security.SecurityElement.Escape(opt.Text) + "</text>";
                    }
                }
                xml += "</root>";
            }
            #region Attempt to invoke the SP error
            catch (Exception error)
            {
                // Closing root here keeps the output well-formed on error.
                Util.LogError(error, "getItems.aspx", "Page_Load");
                xml += "</root>";
            }
            #endregion

            // Re-parsing the assembled string and saving the document writes it with its UTF-8
            // declaration.
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xml)))
            {
                doc.Load(reader);
            }
            doc.Save(Response.OutputStream);

        }

        /// <summary>
        /// this function builed the xmldocument Sending to the client.
        /// </summary>
        /// <param name="SPName">the sp we chose.</param>
        /// <param name="FieldId">the id of the sp.</param>
        /// <param name="xmlParameters">the parameters of the sp - xml document.</param>
        /// <returns>SqlCommand</returns>
        private SqlCommand BuildCommand(string SPName, string FieldId, out string xmlParameters, out XmlDocument doc)
        {
            // Derives the procedure's parameters from the server and writes them as XML; the
            // returned command is only used for its Parameters collection, since its connection is
            // closed in finally.
            SqlConnection connection = new SqlConnection(Util.GetConnectionString()); //Get Connection string from app DB.
            SqlCommand sqlCommand = new SqlCommand(SPName, connection);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            xmlParameters = null;
            doc = new XmlDocument();

            XmlTextWriter xmlempParameters = null;
            StringWriter sw = null;
            try
            {
                if (SPName != null && SPName.Length > 0)
                {
                    connection.Open();
                    // DeriveParameters asks the server for the procedure's parameter list; the
                    // @RETURN_VALUE entry it adds is removed so only real parameters remain.
                    SqlCommandBuilder.DeriveParameters(sqlCommand);
                    sqlCommand.Parameters.RemoveAt("@RETURN_VALUE");

                    #region handle DBNull Parameters
                    foreach (SqlParameter parameter in sqlCommand.Parameters)
                    {
                        // Parameters with no value get DBNull so the command can be run without
                        // setting each one.
                        if (parameter.Value == null)
                            parameter.Value = DBNull.Value;
                    }
                    #endregion


                    if (xmlParameters != null && xmlParameters.Length > 0)
                    {
                        doc = new XmlDocument();
                        doc.LoadXml(xmlParameters);
                    }

                    StringBuilder strb = new StringBuilder();
                    sw = new StringWriter(strb);
                    xmlempParameters = new XmlTextWriter(sw);
                    xmlempParameters.WriteStartElement("Parameters");

                    // Each parameter becomes Parameter/Name/Type/Value, the type being the
                    // lowercase DbType, such as "int32".
                    foreach (SqlParameter SqlParameter in sqlCommand.Parameters)
                    {
                        string p = SqlParameter.ParameterName.ToLower();

                        xmlempParameters.WriteStartElement("Parameter");

                        xmlempParameters.WriteStartElement("Name");
                        xmlempParameters.WriteString(SqlParameter.ParameterName);
                        xmlempParameters.WriteEndElement();

                        xmlempParameters.WriteStartElement("Type");
                        xmlempParameters.WriteString(SqlParameter.DbType.ToString().ToLower());
                        xmlempParameters.WriteEndElement();

                        xmlempParameters.WriteStartElement("Value");
                        // Looks up a Value for this parameter in doc, comparing names in lowercase
                        // via translate; when no node matches, Value is written empty.
                        XmlNode node = doc.SelectSingleNode(string.Format("//Parameters/Parameter[translate(Name/text(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz') = \"{0}\"]/Value", SqlParameter.ParameterName.ToLower()));
                        if (node == null) // not found
                            xmlempParameters.WriteString(string.Empty);
                        else
                            xmlempParameters.WriteString(node.InnerText);
                        xmlempParameters.WriteEndElement();



                        xmlempParameters.WriteEndElement();
                    }
                    xmlempParameters.WriteEndElement();

                    xmlParameters = strb.ToString();

                }
            }
            #region XmlDataLoad error
            catch (Exception error)
            {
                // On error the command comes back with whatever parameters were derived, and
                // xmlParameters may still be null.
                Util.LogError(error, "xmlHttpGetSPParameters.cs", "BuildCommand");
            }
            #endregion
            finally
            {
                // Closes the connection and writers whether or not derivation succeeded.
                if (connection != null)
                    connection.Close();

                if (xmlempParameters != null && xmlempParameters.WriteState != WriteState.Closed)
                    xmlempParameters.Close();

                if (sw != null)
                    sw.Close();
            }


            return sqlCommand;
        }

        /// <summary>
        /// this function build an xml nodes in "List" root.
        /// </summary>
        /// <param name="xmlRootName">the root of the new xml nodes.</param>
        /// <param name="values">the xml node's value.</param>
        /// <param name="writer">the document to add nodes.</param>
        /// <returns>void</returns>
        private void BuildXmlString(string xmlRootName, string[] values, XmlTextWriter writer)
        {
            //Start element
            writer.WriteStartElement(xmlRootName);

            // values must hold at least eight entries, written in this fixed order as child
            // elements.
            writer.WriteElementString("type", values[0]);
            writer.WriteElementString("source", values[1]);
            writer.WriteElementString("displayField", values[2]);
            writer.WriteElementString("defaultValue", values[3]);
            writer.WriteElementString("show", values[4]);
            writer.WriteElementString("caption", values[5]);
            writer.WriteElementString("xmlCaption", values[6]);
            writer.WriteElementString("controlType", values[7]);

            //End Element
            writer.WriteEndElement();
        }
        /// <summary>
        /// this function builed the xml "list" root in the end of the xml file.
        /// </summary>
        /// <param name="chartId">the id of the chart.</param>
        /// <returns>void</returns>
        private string xmlParametersFromList(Object chartId)
        {
            // Builds the ParamsList element from the parameter settings stored in the session
            // chart, taking each parameter's captions from the comma-separated listCaption query
            // string.
            ChartList chartList = (ChartList)Session["chartList"];
            string[] values = new string[8];

            string[] result = null;
            StringBuilder strb = new StringBuilder();
            StringWriter sw = new StringWriter(strb);
            XmlTextWriter xmlempParameters = new XmlTextWriter(sw);
            if (Request.QueryString["listCaption"] != null)
            {
                string listCaption = Request.QueryString["listCaption"];
                // One XML caption list per parameter, matched by position to the procedure's
                // parameter order.
                result = listCaption.Split(new char[] { ',' });
            }
            for (int i = 0; i < chartList[chartId].SPParameters.Count; i++)
            {
                // All captions are cleared on the session object first, so a parameter whose
                // caption is not restored below ends up with none.
                chartList[chartId].SPParameters[i].Caption.Clear();
            }
            try
            {
                xmlempParameters.WriteStartElement("ParamsList");
                // Per-parameter entries are written only when the procedure name is unchanged;
                // otherwise a single List entry is written from the fresh, unset values array.
                if (spNameOld.ToLower() == SPName.ToLower())
                {
                    SqlCommand cmd = GetParamtersOfSP(SPName);
                    for (int i = 0; i < cmd.Parameters.Count; i++)
                    {

                        // A parameter with no stored settings still gets a List entry, so entries
                        // keep the procedure's parameter order.
                        if (chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName] != null)
                        {
                            try
                            {
                                CaptionParameterList captionParameterList = new CaptionParameterList();
                                int resIndex = i;
                                // When GetParamtersOfSP put @twfGuid at index 0, caption lists lag
                                // by one: for [@twfGuid, @a, @b], @a at i=1 reads result[0].
                                if (addWfId && result.Length > 0)
                                    resIndex = i - 1;
                                // Any failure reading the caption XML is swallowed, leaving that
                                // parameter's captions cleared.
                                captionParameterList.CovertXmlToCaptionParameterList(result[resIndex]);
                                chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Caption = captionParameterList;
                            }
                            catch
                            {
                            }
                            DbType type = (DbType)Enum.Parse(typeof(DbType), chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Type, true);
                            values[0] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Type;
                            values[1] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Source;
                            values[2] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].DisplayField;
                            if (type == DbType.Date || type == DbType.DateTime || type == DbType.DateTime2 || type == DbType.DateTimeOffset)
                            {
                                string dtDefault = (chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].DefaultValue).ToString();
                                // Stored date defaults are re-parsed and rewritten in the user's
                                // date format; an empty default stays empty.
                                values[3] = string.IsNullOrEmpty(dtDefault) ? string.Empty : DateTime.Parse(dtDefault).ToString(GlobalizationInfo.Current.DateFormat);
                            }
                            else
                            {
                                values[3] = (chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].DefaultValue).ToString();
                            }
                            values[4] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Show.ToString();
                            // The shown caption is the one for the current UI culture, or empty
                            // when there are none.
                            values[5] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Caption.Count > 0 ? chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Caption[GlobalizationInfo.Current.UICulture.Name].Caption : string.Empty;

                            values[6] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].Caption.ConvertCaptionParameterToXml();
                            values[7] = chartList[chartId].SPParameters[cmd.Parameters[i].ParameterName].ControlType.ToString();
                            BuildXmlString("List",values, xmlempParameters);
                        }
                        else
                        {
                            values[0] = DbType.String.ToString().ToLower();
                            values[1] = string.Empty;
                            values[0] = string.Empty;
                            values[2] = string.Empty;
                            values[3] = string.Empty;
                            values[4] = string.Empty;
                            values[5] = string.Empty;
                            values[6] = string.Empty;
                            values[7] = string.Empty;
                            BuildXmlString("List",values, xmlempParameters);


                        }
                    }
                }
                else
                {
                    BuildXmlString("List",values, xmlempParameters);
                }
                xmlempParameters.WriteEndElement();
            }
            finally
            {
                if (xmlempParameters != null && xmlempParameters.WriteState != WriteState.Closed)
                    xmlempParameters.Close();
                if (sw != null)
                    sw.Close();
            }
            return strb.ToString();
        }

        /// <summary>
        /// Returns the procedure's parameters via CommandBuilder only for spm or spcharts_ names;
        /// any other name, an empty name or an error yields an empty command.
        /// </summary>
        private SqlCommand GetParamtersOfSP(string SPName) //Return the parameters from BE but the client don't know the list values.
        {
            SqlCommand sqlCommand = null;
            string xmlParameters = null;

            try
            {
                if (SPName != null && SPName.Length > 0)
                {
                    if (SPName.ToLower().StartsWith("spm") || SPName.ToLower().StartsWith("spcharts_"))
                    {
                        sqlCommand = CommandBuilder.BuildCommand(SPName, out xmlParameters, out doc);
                    }
                    else
                    {
                        sqlCommand = new SqlCommand("");
                    }
                }
                else
                {
                    sqlCommand = new SqlCommand("");
                }
                // Depends on showWf having been set by Page_Load.
                if (showWf.ToLower() == "true")
                {
                    int i;
                    for (i = 0; i < sqlCommand.Parameters.Count; i++)
                    {
                        if (sqlCommand.Parameters[i].ParameterName.ToLower() == "@twfguid")
                        {
                            break;
                        }
                    }
                    if (i == sqlCommand.Parameters.Count)
                    {
                        // The added @twfGuid is moved to the front by shifting each parameter's
                        // type and name one slot right; [@a, @b, @twfGuid] becomes [@twfGuid, @a,
                        // @b]. Only SqlDbType and ParameterName move, not other parameter
                        // properties.
                        sqlCommand.Parameters.Add("@twfGuid", SqlDbType.UniqueIdentifier);
                        SqlDbType curentDbType = sqlCommand.Parameters[sqlCommand.Parameters.Count - 1].SqlDbType;
                        string curentName = sqlCommand.Parameters[sqlCommand.Parameters.Count - 1].ParameterName;
                        for (i = sqlCommand.Parameters.Count - 1; i > 0; i--)
                        {
                            sqlCommand.Parameters[i].SqlDbType = sqlCommand.Parameters[i - 1].SqlDbType;
                            sqlCommand.Parameters[i].ParameterName = sqlCommand.Parameters[i - 1].ParameterName;

                        }
                        sqlCommand.Parameters[0].SqlDbType = curentDbType;
                        sqlCommand.Parameters[0].ParameterName = curentName;
                    }
                    // Set whenever showWf is "true", even if the procedure already had @twfGuid.
                    addWfId = true;
                }
            }


            #region set type error
            catch (Exception error)
            {
                sqlCommand = new SqlCommand("");
                // Errors are logged and replaced by an empty command, so the caller sees no
                // parameters.
                Util.LogError(error, "Modules/Workflow/Wizard/FormEditor/Controls/AddMonitoringParams.aspx", "FillParametersGrid()");
            }
            #endregion

            return sqlCommand;
        }
    }
}
