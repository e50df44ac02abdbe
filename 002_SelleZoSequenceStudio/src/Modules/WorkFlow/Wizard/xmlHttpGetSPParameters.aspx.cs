/*
 * Answers a client XML request with the parameter list of a stored procedure. It reads WorkflowId
 * (optional), ActivityId and SPName from the posted XML, gets the procedure's parameter XML from
 * AdministrationService, and fills in the values saved on the activity when the activity already
 * uses that procedure. The result is written as text/xml wrapped in a root element. Any failure is
 * logged and the response body stays empty.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using SelleZo.Sequence.Studio.BasePages;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Diagnostics;
    using System.Data.Common;

    public class XmlHttpGetSPParameters : ActivityPage<StoredProcedureActivity>
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            XmlDocument xmlDoc = new XmlDocument();
            string xml = null;

            try
            {
                // The request body is read through the Utility reader factory instead of loading
                // the stream directly.
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                {
                    xmlDoc.Load(reader);
                }

                var node = xmlDoc.SelectSingleNode("//WorkflowId");

                if (node != null)
                {
                    WorkflowId = new Guid(node.InnerText);
                }

                // ActivityId and SPName are required: a missing node gives a null reference, which
                // the catch logs.
                ActivityId = new Guid(xmlDoc.SelectSingleNode("//ActivityId").InnerText);
                string spName = xmlDoc.SelectSingleNode("//SPName").InnerText;

                DbParameterCollection parameterCollection = AdministrationService.GetSpParameters(spName, out xml);

                // The request document is replaced by the parameter XML returned through the out
                // argument, so later queries run on that.
                xmlDoc.LoadXml(xml);

                // Saved values are merged only for an existing activity already bound to this same
                // procedure; otherwise the procedure's own XML is returned unchanged.
                if (ActivityId != Guid.Empty && spName == Activity.StoredProcedureName)
                {

                    var xmlParameters = xmlDoc.SelectNodes("//Parameters/Parameter");

                    for (int i = 0; i < xmlParameters.Count; i++)
                    {
                        // Matches by exact parameter name; for example a Parameter node whose Name
                        // is "@id" takes the activity parameter "@id", and nodes without a match
                        // keep their value.
                        var activityParameter = Activity.Parameters.Where(p => p.ParameterName == xmlParameters[i].SelectSingleNode("Name").InnerText).FirstOrDefault();

                        if (activityParameter != null)
                        {
                            xmlParameters[i].SelectSingleNode("Value").InnerText = activityParameter.Value.ToString();
                        }
                    }
                }

                xml = string.Format("<root>{0}</root>", xmlDoc.InnerXml);
                Response.Write(xml);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("Modules/Workflow/Wizard/FormEditor/Controls/xmlHttpGetSPParameters.aspx" + ex.Message, ex);
            }
        }
    }
}
