/*
 * Answers an XML request that tests one workflow activity against a running workflow instance and
 * writes the results back as XML. OnPreInit reads the activity id, the workflow id and the two
 * instance ids from the posted XML before calling the base OnPreInit. Page_Load fetches the
 * workflow instance, plus the activity instance when its id is not 0. A stored procedure activity
 * is tested by evaluating each parameter and then running it; an if-else activity is tested by
 * evaluating each business rule and then the whole condition. Each test writes a root element with
 * per-item status and error attributes, followed by an overall execution status.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.GenericModel.Events;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Metadata;
using SelleZo.Sequence.EventsPipeline;
using SelleZo.Sequence.WorkflowEvents;
using SelleZo.Sequence.Validation;
using SelleZo.Sequence.ContentManagement;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

    /// <summary>
    ///		Summary description for XMLHttpTestBussinessRules.
    /// </summary>
    public partial class XMLHttpTestBussinessRules : BasePages.ActivityPage<Activity>
    {
		/// <summary>
		/// Instance ids taken from the request body; an activityInstanceId of 0 means no activity
		/// instance is looked up.
		/// </summary>
		private long workflowInstanceId;
        private long activityInstanceId;

        
        /// <summary>
        /// The body must be XML with a root element holding activityId and workflowId as GUIDs and
        /// workflowInstanceId and activityInstanceId as whole numbers; a missing node or a bad
        /// format throws here, before any output is written.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            // The reader is created from the raw input stream by a helper and disposed of as soon
            // as the document is loaded.
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
            {
                doc.Load(reader);
            }

            ActivityId = new Guid(doc.SelectSingleNode("//root/activityId").InnerText);
            WorkflowId = new Guid(doc.SelectSingleNode("//root/workflowId").InnerText);
            workflowInstanceId = long.Parse(doc.SelectSingleNode("//root/workflowInstanceId").InnerText);
            activityInstanceId = long.Parse(doc.SelectSingleNode("//root/activityInstanceId").InnerText);

            // The ids are set before the base OnPreInit runs, so they are already in place when it
            // executes.
            base.OnPreInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Both test methods write XML straight to Response.Output, and the response is
            // labelled UTF-8 XML to match.
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";

            WorkflowInstance workflowInstance = ExecutionService.GetWorkflowInstance(workflowInstanceId);
            ActivityInstance activityInstance = null;

            if (activityInstanceId != 0)
            {
                activityInstance = workflowInstance.GetActivityInstance(activityInstanceId);
            }


            // Activity is cast to both types; an activity of neither type produces an empty
            // response.
            StoredProcedureActivity spActivity = Activity as StoredProcedureActivity;
            IfElseActivity ifElseActivity = Activity as IfElseActivity;

            if(spActivity != null)
                TestStoredProcedure(spActivity, workflowInstance, activityInstance);
            if(ifElseActivity != null)
                TestCondition(ifElseActivity, workflowInstance, activityInstance);
             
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		/// <summary>
		/// Evaluates each data source parameter and writes one parameter element per parameter with
		/// name, value, status 1 or 0 and error; the procedure runs only if every parameter
		/// evaluated. The output is root, parameters and parameter elements, then executionStatus
		/// and executionError; when any parameter failed, the error reads "SP execution failed."
		/// instead of an exception message.
		/// </summary>
		private void TestStoredProcedure(StoredProcedureActivity spActivity, WorkflowInstance workflowInstance, ActivityInstance activityInstance)
		{
            bool error = false;

            DataSourceExecutionContext context = new DataSourceExecutionContext();

            XmlTextWriter writer = new XmlTextWriter(Response.Output);
            writer.WriteStartDocument(true);
            writer.WriteStartElement("root");


            // The activity's own setting is copied, so parameter evaluation and execution both
            // follow it.
            context.ThrowOnErrorInvoking = spActivity.ThrowOnErrorInvoking;

            // The workflow instance is always the first expression argument; the activity instance
            // is added only when one was found.
            context.ExpressionParameters.Add(workflowInstance);
            if(activityInstance != null)
                context.ExpressionParameters.Add(activityInstance);
            

            try
            {
                writer.WriteStartElement("parameters");

                for (int i = 0; i < spActivity.DataSource.Parameters.Count; i++)
                {
                    string key = spActivity.DataSource.Parameters[i].ParameterName;

                    writer.WriteStartElement("parameter");
                    writer.WriteAttributeString("name", key);

                    try
                    {
                        object value;
                        // use execution parameters to simulate arguments or convert the value
                        // so the EvaluateParameters method will return the right value
                        // otherwise evaluate expression
                        if (context.ExecutionParameters.TryGetValue(key, out value))
                        {
                            SqExpression expr = value as SqExpression;
                            if(expr != null)
                                value = expr.Invoke<object>(context.ThrowOnErrorInvoking, context.ExpressionParameters.ToArray());
                            
                            
                        }
                        else
                        {
                            // Otherwise the parameter's own expression is invoked with the same
                            // flag and arguments.
                            value = spActivity.DataSource.Parameters[i].Value.Invoke<object>(context.ThrowOnErrorInvoking, context.ExpressionParameters.ToArray());
                        }

                        if (value != null)
                        {
                            writer.WriteAttributeString("value", value.ToString());
                        }
                        else
                        {
                            // A null result is written as the text NULL, which keeps it apart from
                            // the empty value written on failure.
                            writer.WriteAttributeString("value", "NULL");
                        }
                        writer.WriteAttributeString("status", "1");
                        writer.WriteAttributeString("error", string.Empty);
                    }
                    catch (Exception ex)
                    {
                        writer.WriteAttributeString("value", string.Empty);
                        writer.WriteAttributeString("status", "0");
                        writer.WriteAttributeString("error", ex.Message);

                        // One failed parameter does not stop the loop, so every parameter is still
                        // reported, but the procedure is then not run.
                        error = true;
                    }

                    writer.WriteEndElement();       // parameter
                }

                writer.WriteEndElement();       // parameters

                if (!error)
                {
                    // The cast requires a DbDataSourceExecutor; any other executor type throws
                    // InvalidCastException, which the outer catch reports as the execution error.
                    DbDataSourceExecutor executor = (DbDataSourceExecutor)spActivity.DataSource.GetExecutor();
                    // The procedure really runs with the evaluated context; only whether it
                    // succeeded is written back, not its results.
                    executor.Execute(context);

                    writer.WriteElementString("executionStatus", "1");
                    writer.WriteElementString("executionError", string.Empty);
                }
                else
                {
                    writer.WriteElementString("executionStatus", "0");
                    writer.WriteElementString("executionError", "SP execution failed.");
                }
            }
            catch (Exception ex)
            {
                writer.WriteElementString("executionStatus", "0");
                writer.WriteElementString("executionError", ex.Message);
            }
            finally
            {
                if (writer != null)
                {
                    // WriteEndDocument closes every element still open, so the output stays well
                    // formed even when an exception left the parameters element open.
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
            
		}

        /// <summary>
        /// Evaluates each business rule of the if-else condition on its own, then the whole
        /// expression, writing root, conditions and condition elements followed by executionValue,
        /// executionStatus and executionError. Each rule receives the workflow instance and the
        /// activity instance, which may be null.
        /// </summary>
        private void TestCondition(IfElseActivity ifElseActivity, WorkflowInstance workflowInstance, ActivityInstance activityInstance)
        {
            XmlTextWriter writer = new XmlTextWriter(Response.Output);
            writer.WriteStartDocument(true);
            writer.WriteStartElement("root");

            // If the condition is not a BusinessRuleExpression, brExpression is null and the first
            // access in the loop throws; the outer catch then reports that as the execution error.
            BusinessRuleExpression brExpression = ifElseActivity.Condition as BusinessRuleExpression;

            try
            {
                writer.WriteStartElement("conditions");

                for (int i = 0; i < brExpression.BusinessRules.Count; i++)
                {
                    string key = brExpression.BusinessRules[i].Name;

                    writer.WriteStartElement("condition");
                    writer.WriteAttributeString("name", key);

                    try
                    {
                        // A rule that throws is reported with status 0 and does not stop the
                        // remaining rules.
                        bool rsl = brExpression.BusinessRules[i].Expression.Invoke<bool>(new object[] { workflowInstance, activityInstance });
                        writer.WriteAttributeString("value", rsl.ToString());
                        writer.WriteAttributeString("status", "1");
                        writer.WriteAttributeString("error", string.Empty);
                    }
                    catch (Exception ex)
                    {
                        writer.WriteAttributeString("value", string.Empty);
                        writer.WriteAttributeString("status", "0");
                        writer.WriteAttributeString("error", ex.Message);
                    }

                    writer.WriteEndElement();       // condition
                }

                writer.WriteEndElement();       // conditions

                // The combined result is computed separately from the per-rule results; if it
                // throws, the rule elements already written stay in the output.
                bool value = brExpression.Invoke<bool>(workflowInstance, activityInstance);

                // Values are written with bool.ToString, so they read True or False.
                writer.WriteElementString("executionValue", value.ToString());
                writer.WriteElementString("executionStatus", "1");
                writer.WriteElementString("executionError", string.Empty);
            }
            catch (Exception ex)
            {
                writer.WriteElementString("executionValue", string.Empty);
                writer.WriteElementString("executionStatus", "0");
                writer.WriteElementString("executionError", ex.Message);
            }
            finally
            {
                if (writer != null)
                {
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
        }
    }
}
