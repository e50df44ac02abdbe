/*
 * Runs a stored procedure named in a posted XML body and writes its result to the response in one
 * of three forms: plain text, an XML row set, or a fixed acknowledgement. ProcessRequest first
 * lets the base class authenticate. It then reads the provider and connection string from
 * configuration and parses the body through a reader built by XmlReaderUtil. Each child of the
 * parameters element becomes an input DbParameter through AppendValue. The procedure runs only
 * when its name starts with spC_ or when the sequence.clientHelper.enableUncontrolledQueries
 * setting parses as true; otherwise nothing is written. AppendValue depends on factory, so the
 * factory is created before the parameter loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Web;
using System.Xml;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// Summary description for ClientHelperHttpHandler
    /// </summary>
    public class ClientHelperHttpHandler : BaseHttpHandler
    {
        /// <summary>
        /// Provider factory for the configured database, set on every request before AppendValue
        /// uses it.
        /// </summary>
        private DbProviderFactory factory;
        /// <summary>
        /// Input parameters collected from the request body, recreated per request so values from
        /// an earlier request are never reused.
        /// </summary>
        private List<DbParameter> parameters;

        public override void ProcessRequest(HttpContext context)
        {
            // Sets Request and Response and authenticates the caller; an unauthenticated caller is
            // redirected before any query runs.
            base.ProcessRequest(context);

            parameters = new List<DbParameter>();

            // UTF-8 applies to the text, XML and acknowledgement output alike.
            this.Response.ContentEncoding = Encoding.UTF8;
            XmlDocument xmlDoc = new XmlDocument();
            XmlTextWriter xmlTextWriter = null;
            try
            {
                var db = ConfigUtil.GetDatabase();
                this.factory = DbProviderFactories.GetFactory(db.Provider);

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.Request.InputStream))
                {
                    xmlDoc.Load(reader);

                    // The descendant search matches an spName element at any depth and takes the
                    // first in document order; if there is none, SelectSingleNode returns null and
                    // reading InnerText throws.
                    String spName = xmlDoc.SelectSingleNode("//spName").InnerText;

                    //allow any proc execution if the app setting is enabled
                    bool enableUncontrolledQueries;
                    // TryParse leaves the flag false when the setting is missing or is not a
                    // boolean literal, so only an explicit true opens every procedure name.
                    Boolean.TryParse(ConfigUtil.GetAppSettingsValue("sequence.clientHelper.enableUncontrolledQueries"), out enableUncontrolledQueries);

                    // Example: with the setting absent, spC_GetItems runs, while spGetItems writes
                    // nothing at all to the response.
                    if (enableUncontrolledQueries || spName.StartsWith("spC_"))
                    {
                        // Upper-casing makes the output type match without regard to case, so xml
                        // and Xml both pick the XML branch.
                        String outputType = xmlDoc.SelectSingleNode("//outputType").InnerText.ToUpper();
                        //retrieve the parameters
                        foreach (XmlNode param in xmlDoc.SelectSingleNode("//parameters").ChildNodes)
                        {
                            // The element's name becomes the parameter name and its text becomes
                            // the value, so any prefix the provider expects must be part of the
                            // element name.
                            this.AppendValue(param.Name, param.InnerText);
                        }

                        //output
                        if (outputType == String.Empty) { outputType = "TEXT"; }
                        // The name check comes after the parameter loop, so parameters are still
                        // built here; this guard only skips opening a connection.
                        if (spName == String.Empty) { this.Response.Write(String.Empty); }
                        else
                        {
                            using (DbConnection sqlConn = this.factory.CreateConnection())
                            {
                                // The connection string comes from the same configuration entry
                                // that supplied the provider name.
                                sqlConn.ConnectionString = db.ConnectionString;
                                sqlConn.Open();
                                using (DbCommand sqlCmnd = sqlConn.CreateCommand())
                                {
                                    sqlCmnd.Connection = sqlConn;
                                    // With StoredProcedure, CommandText is treated as a procedure
                                    // name and the parameters are bound by name rather than
                                    // spliced into text.
                                    sqlCmnd.CommandType = CommandType.StoredProcedure;
                                    sqlCmnd.CommandText = spName;

                                    foreach (DbParameter parm in this.parameters)
                                    {
                                        // Each parameter was created by this request's factory and
                                        // is added to this one command only.
                                        sqlCmnd.Parameters.Add(parm);
                                    }

                                    switch (outputType)
                                    {
                                        case "TEXT":
                                            try
                                            {
                                                // ExecuteScalar returns the first column of the
                                                // first row, or null when there are no rows, in
                                                // which case nothing is written; a database null
                                                // comes back as DBNull and is written in its string
                                                // form.
                                                Object result = sqlCmnd.ExecuteScalar();
                                                if (result != null)
                                                {
                                                    this.Response.Write(result);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                throw ex;
                                            }

                                            break;

                                        case "XML":
                                            DbDataReader dataReader = null;
                                            try
                                            {
                                                this.Response.ContentType = "text/xml";
                                                // The writer sits directly on the response's text
                                                // writer, so rows go into the response as they are
                                                // read rather than being built in memory first.
                                                xmlTextWriter = new XmlTextWriter(this.Response.Output);

                                                // Emits an XML declaration marked standalone.
                                                xmlTextWriter.WriteStartDocument(true);
                                                xmlTextWriter.WriteStartElement("XML");
                                                // The root element is written as XML with id and
                                                // name both set to xmlData.
                                                xmlTextWriter.WriteAttributeString("id", "xmlData");
                                                xmlTextWriter.WriteAttributeString("name", "xmlData");

                                                dataReader = sqlCmnd.ExecuteReader();
                                                while (dataReader.Read())
                                                {
                                                    xmlTextWriter.WriteStartElement("row");
                                                    for (int curFieldIdx = 0; curFieldIdx < dataReader.FieldCount; curFieldIdx++)
                                                    {
                                                        // Each column becomes an element named after the
                                                        // column; a row with Id 5 and Name A is written as a
                                                        // row element holding Id 5 and Name A.
                                                        xmlTextWriter.WriteStartElement(dataReader.GetName(curFieldIdx));
                                                        // Database nulls become empty elements, because
                                                        // DBNull converts to an empty string.
                                                        xmlTextWriter.WriteString(dataReader[curFieldIdx].ToString());
                                                        xmlTextWriter.WriteEndElement();
                                                    }
                                                    xmlTextWriter.WriteEndElement();
                                                }
                                                xmlTextWriter.WriteEndElement();
                                            }
                                            catch (Exception ex)
                                            {
                                                throw ex;
                                            }
                                            finally
                                            {
                                                // The reader is closed even when writing fails; the
                                                // command and connection are released by their using
                                                // blocks.
                                                if (dataReader != null) dataReader.Close();
                                            }

                                            break;

                                        case "EXECUTE":
                                            try
                                            {
                                                sqlCmnd.ExecuteNonQuery();
                                            }
                                            catch (Exception ex)
                                            {
                                                throw ex;
                                            }

                                            // EXECUTED is written only after ExecuteNonQuery
                                            // returns, and the affected-row count is not reported.
                                            this.Response.Write("EXECUTED");
                                            break;
                                        default:
                                            // Any other output type leaves the procedure
                                            // unexecuted and writes this error marker instead.
                                            this.Response.Write("~ERR~,Format Unknown");
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Wraps one request value as a string input parameter created by the current provider
        /// factory and queues it for the command.
        /// </summary>
        private void AppendValue(string parameterName, string value)
        {
            DbParameter newParm = this.factory.CreateParameter();
            newParm.ParameterName = parameterName;
            newParm.Direction = ParameterDirection.Input;
            newParm.Value = value;
            this.parameters.Add(newParm);
        }
    }
}
