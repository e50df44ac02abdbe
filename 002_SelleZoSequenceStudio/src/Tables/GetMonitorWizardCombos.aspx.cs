/*
 * Serves XML requests from the chart wizard's client script and answers them in XML. The request
 * body names an operation in opCode. Operation 1 lists the statistics of a workflow space.
 * Operation 2 lists the chart types for a data-source type. Operation 3 rewrites the text list of
 * a chart held in the session under "chartList", which is the same object MonitorWizardNew builds
 * and later saves. Each operation builds its reply on a fresh XmlDocument, except operation 3 and
 * unknown codes, which send the request document back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Tables
{
    /*
         Operation Codes:
         1. Get workflow Statistic.
         2. Get Graph Type.
         3. Reset Text List.  
   */

    public partial class GetMonitorWizardCombos : MonitoringBasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var opCode = string.Empty;

            // The buffered output is cleared first so that the reply holds only the XML saved at
            // the end.
            Response.Clear();
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            var xmlDocument = new XmlDocument();

            using (var reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
            {
                xmlDocument.Load(reader);
            }

            try
            {
                // XPath "//opCode" takes the first opCode element at any depth. If it is missing,
                // InnerText throws, and the exception is logged and rethrown, so no reply is
                // written.
                opCode = xmlDocument.SelectSingleNode(@"//opCode").InnerText;
                switch (opCode)
                {
                    case "1":
                        // workflowId must hold Guid text, or the Guid constructor throws a
                        // FormatException that ends in the catch below.
                        Guid WFid = new Guid(xmlDocument.SelectSingleNode(@"//workflowId").InnerText);
                        xmlDocument = GetWFStatistics(WFid);
                        break;
                    case "2":
                        int sourceType = Convert.ToInt32(xmlDocument.SelectSingleNode(@"//TypeId").InnerText);
                        xmlDocument = GetGaugeType(sourceType);
                        break;
                    // InnerXml keeps the child markup of Texts, so the whole text list reaches
                    // CovertXmlToTextList as XML. Because xmlDocument is not replaced here, the
                    // request itself is echoed.
                    case "3":
                        int recID = Convert.ToInt32(xmlDocument.SelectSingleNode(@"//RecID").InnerText);
                        string textList = xmlDocument.SelectSingleNode(@"//Texts").InnerXml;
                        ResetTextList(textList, recID);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "GetMonitorWizardCombos.aspx", "Page_Load");
                // Rethrowing skips the Save and Response.End below, so a failed request gets no
                // XML body.
                throw ex;
            }

            xmlDocument.Save(Response.OutputStream);
            Response.End();
        }

        private void ResetTextList(string xmlTextList, object RecID)
        {
            // The cast yields null if no wizard has put a ChartList in the session, and the
            // indexer call then throws. The list is cleared before conversion so that old texts
            // are not mixed with the new ones.
            ChartList chartlist = (ChartList)Session["chartList"];
            chartlist[RecID].TextList.Clear();
            chartlist[RecID].TextList.CovertXmlToTextList(xmlTextList);
        }

        private XmlDocument GetGaugeType(int sourceType)
        {
            // The page texts are fetched for these eight codes, and the same array is then read as
            // display names in the loop, where the position in the array tracks the chart type
            // number.
            string[] texts = { "3005019", "3005030", "3005021", "3005029", "3005018", "3005028", "3005020", "6005169" };

            Util.GetGlobalPageTexts(texts, null, null, GlobalizationInfo.Current.UICulture.Name, "GetMonitorWizardCombos");
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateElement("Sources"));

            try
            {
                IMonitoringService monitoringService = GetService<IMonitoringService>();

                var charts = monitoringService.GetChartTypes(sourceType);
                XmlElement chart, idElement, nameElement;

                foreach (var type in charts)
                {
                    chart = xmlDocument.CreateElement("Source");
                    idElement = xmlDocument.CreateElement("ID");
                    nameElement = xmlDocument.CreateElement("Name");
                    idElement.InnerText = type.ToString();
                    // Chart type 1 takes texts[0] and type 8 takes texts[7]. A type outside 1 to 8
                    // throws, the catch logs it, and the Sources elements built so far are still
                    // returned.
                    nameElement.InnerText = texts[type - 1];
                    chart.AppendChild(idElement);
                    chart.AppendChild(nameElement);
                    xmlDocument.FirstChild.AppendChild(chart);
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "GetMonitorWizardCombos", "GetWFStatistics");
            }
            return xmlDocument;
        }

        private XmlDocument GetWFStatistics(Guid workflowSpaceId)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateElement("WFStatistics"));

            // The first Statistics element is a placeholder with an empty Guid and an empty name.
            // It matches the blank first item that MonitorWizardNew puts in its statistics list.
            XmlElement nullElement = xmlDocument.CreateElement("Statistics");
            XmlElement nameElement;
            XmlElement idElement = xmlDocument.CreateElement("ID");
            idElement.InnerText = Guid.Empty.ToString();
            nameElement = xmlDocument.CreateElement("Name");
            nameElement.InnerText = string.Empty;
            xmlDocument.FirstChild.AppendChild(nullElement);
            nullElement.AppendChild(idElement);
            nullElement.AppendChild(nameElement);

            try
            {
                WorkflowSpace workflowSpace = DefinitionService.GetWorkflowSpace(workflowSpaceId);
                // Statistics from every workflow in the space are flattened into one list ordered
                // by name, so duplicate names from different workflows sit next to each other.
                var items = workflowSpace.Workflows.SelectMany(workflow => workflow.Statistics.StatisticItems).OrderBy(stItem => stItem.Name);

                foreach (var statistic in items)
                {
                    XmlElement statisticElement = xmlDocument.CreateElement("Statistics");
                    xmlDocument.FirstChild.AppendChild(statisticElement);

                    nameElement = xmlDocument.CreateElement("Name");
                    idElement = xmlDocument.CreateElement("ID");
                    idElement.InnerText = statistic.Id.ToString();
                    nameElement.InnerText = statistic.Name;
                    statisticElement.AppendChild(idElement);
                    statisticElement.AppendChild(nameElement);
                }
            }
            catch (Exception ex)
            {
                // On failure, for example an unknown space id, the reply holds only the
                // placeholder element.
                Util.LogError(ex, "GetMonitorWizardCombos", "GetWFStatistics");
            }
            return xmlDocument;
        }

        #region required designer variable

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        #endregion
    }
}
