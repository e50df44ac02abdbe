/*
 * Handles an XML post that pastes a copy of an existing activity into its workflow at a given
 * diagram point. The reply is an XML document whose exception element is empty on success or holds
 * the error message. The request names the workflow, the source activity, the coordinates, and the
 * copyForm and copyLinks flags. The copy gets a fresh name. A form activity can take a copy of its
 * form along. For if-else and split activities, outgoing links are either dropped or duplicated
 * with their source set to the copy. Everything goes through one edit context and is submitted as
 * a definition-only change.
 */
using System;
using System.Xml.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Utility;
using System.Linq;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class PasteActivity : ActivityPage
    {
        #region Page Event
        protected void Page_Load(object sender, EventArgs e)
        {
            // The reply skeleton is built first, so success and failure both write the same shape.
            XElement content = new XElement("root", new XElement("exception", ""));
            try
            {
                XElement requestXml = null;
                // The body is parsed with the library's safe reader factory. Malformed XML falls
                // to the catch and is reported as the exception message.
                using (var reader = Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
                {
                    requestXml = XElement.Load(reader);
                }
                // A missing element or text that is not a Guid throws here and is reported through
                // the exception element.
                Guid workflowId = new Guid(requestXml.Element(WorkflowIdKey).Value);
                Guid activityId = new Guid(requestXml.Element(ActivityIdKey).Value);
                Guid copiedActivityId = Guid.Empty;

                int pasteToX = 0, pasteToY = 0;
                // Unparsable coordinate text leaves 0, which places the copy at the diagram
                // origin.
                int.TryParse(requestXml.Element("pointX").Value, out pasteToX);
                int.TryParse(requestXml.Element("pointY").Value, out pasteToY);

                // The source activity is read from the stored definition. Additions below go into
                // the edit context's root workflow instead.
                Workflow workflow = Engine.GetService<IWorkflowDefinitionService>().GetWorkflow(workflowId);
                Activity activity = workflow.GetActivity(activityId);

                using (WorkflowEditContext context = GetService<IWorkflowDesignService>().RequestEditContext(workflow))
                {
                    Workflow wf = (Workflow)context.RootWorkflowElement;
                    WorkflowElementDuplicator elementCopy = new WorkflowElementDuplicator(activity);
                    // The copy is made first so its id is known before any links or diagram
                    // elements are pointed at it.
                    Activity dupAct = DuplicateActivity(activity, elementCopy, requestXml);
                    copiedActivityId = dupAct.Id;

                    if (dupAct is FormActivity)
                    {
                        // copyForm is parsed only for form activities. Text other than true or
                        // false, in any letter case, throws FormatException.
                        if (bool.Parse(requestXml.Element("copyForm").Value))
                        {
                            FormActivity srcFormAct = activity as FormActivity;
                            FormActivity dstFormAct = dupAct as FormActivity;
                            if (srcFormAct.Form != null)
                            {
                                elementCopy = new WorkflowElementDuplicator(srcFormAct.Form);
                                // The copied form is named after the new activity, added to the
                                // workflow, and referenced by id from the copied activity.
                                SelleZo.Sequence.Forms.Form form =(SelleZo.Sequence.Forms.Form)elementCopy.Duplicate(dstFormAct.Name);
                                wf.Forms.Add(form);
                                dstFormAct.FormRef = new FormReference(form.Id);
                            }
                        }
                    }
                    else if (dupAct is IfElseActivity || dupAct is SplitActivity)
                    {
                        bool copyOutputLinks = bool.Parse(requestXml.Element("copyLinks").Value);
                        if (dupAct is IfElseActivity)
                        {
                            IfElseActivity srcIfElseAct = activity as IfElseActivity;
                            IfElseActivity dstIfElseAct = dupAct as IfElseActivity;
                            // Both branch links are cleared first so the copy never shares link
                            // references with the source. They are recreated only when copyLinks
                            // is true and the source link exists.
                            dstIfElseAct.IfTrueLink = null;
                            dstIfElseAct.ElseLink = null;
                            if (copyOutputLinks)
                            {
                                Link lnkIfTrue = null;
                                Link lnkElse = null;
                                if (srcIfElseAct.IfTrueLink != null &&
                                    srcIfElseAct.IfTrueLink.Link != null)
                                {
                                    WorkflowElementDuplicator linkCopy = new WorkflowElementDuplicator(srcIfElseAct.IfTrueLink.Link);
                                    // Each duplicated link gets the copy as its source, and the
                                    // copy's reference points at the new link id, which is added
                                    // to the workflow.
                                    lnkIfTrue = (Link)linkCopy.Duplicate(string.Empty);
                                    lnkIfTrue.SourceActivityId = copiedActivityId;
                                    dstIfElseAct.IfTrueLink = new LinkReference(lnkIfTrue.Id);
                                    wf.Links.Add(lnkIfTrue);
                                }
                                if (srcIfElseAct.ElseLink != null &&
                                    srcIfElseAct.ElseLink.Link != null)
                                {
                                    WorkflowElementDuplicator linkCopy = new WorkflowElementDuplicator(srcIfElseAct.ElseLink.Link);
                                    lnkElse = (Link)linkCopy.Duplicate(string.Empty);
                                    lnkElse.SourceActivityId = copiedActivityId;
                                    dstIfElseAct.ElseLink = new LinkReference(lnkElse.Id);
                                    wf.Links.Add(lnkElse);
                                }
                            }
                        }
                        else
                        {
                            SplitActivity srcSplitAct = activity as SplitActivity;
                            SplitActivity dstSplitAct = dupAct as SplitActivity;
                            // Conditions are rebuilt from scratch. With copyLinks false, the split
                            // copy ends with no conditions. With true, every condition is
                            // duplicated, and so is its link when it has one.
                            dstSplitAct.Conditions.Clear();
                            if (copyOutputLinks)
                            {
                                foreach (Sequence.Activities.SplitActivityCondition sac in srcSplitAct.Conditions)
                                {
                                    WorkflowElementDuplicator splCond = new WorkflowElementDuplicator(sac);
                                    Sequence.Activities.SplitActivityCondition duplicSplCond = (Sequence.Activities.SplitActivityCondition)splCond.Duplicate(string.Empty);
                                    if (sac.LinkRef != null &&
                                        sac.LinkRef.Link != null)
                                    {
                                        WorkflowElementDuplicator splCondLink = new WorkflowElementDuplicator(sac.LinkRef.Link);
                                        Link duplicSplCondLink = (Link)splCondLink.Duplicate(string.Empty);
                                        duplicSplCondLink.SourceActivityId = copiedActivityId;
                                        duplicSplCond.LinkRef = new LinkReference(duplicSplCondLink.Id);
                                        wf.Links.Add(duplicSplCondLink);
                                    }
                                    dstSplitAct.Conditions.Add(duplicSplCond);
                                }
                            }
                        }
                    }
                    // After the copy is added, every activity diagram element in any diagram that
                    // refers to the copy's id is moved to the requested point.
                    wf.Activities.Add(dupAct);
                    foreach (ActivityWorkflowDiagramElement elem in
                        from dgrm in wf.Diagrams
                        from de in dgrm.Elements
                        where de is ActivityWorkflowDiagramElement
                        where ((ActivityWorkflowDiagramElement)de).ActivityRef.ToId == copiedActivityId
                        select de)
                    {

                        elem.PointX = pasteToX;
                        elem.PointY = pasteToY;
                    }
                    context.SubmitChanges(
                        WorkflowEditContextSubmitOptions.DefinitionOnly,
                        6000);
                }
            }
            catch (Exception ex)
            {
                // The error is traced and its message goes into the reply. The response is still
                // written as text/xml either way.
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                content.Element("exception").SetValue(ex.Message);
            }
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";
            Response.Write(content);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// copyType is true only for data-bound activities, except a form activity whose copy flag
        /// is false. For example, a form activity with copyForm false gets false, and any activity
        /// that is not data-bound gets false whatever the flags say.
        /// </summary>
        private Activity DuplicateActivity(Activity sourceActivity, WorkflowElementDuplicator duplicator, XElement root)
        {
            bool copyElements = IsCopyElements(root);
            bool copyType = true;

            if (!(sourceActivity is SelleZo.Sequence.Activities.DataBoundActivity) ||
                        (sourceActivity is SelleZo.Sequence.Activities.FormActivity && !copyElements))
                copyType = false;

            // The new name is derived from the source workflow and the activity's runtime type.
            string name = WfUtil.GetNewActivityName(sourceActivity.Workflow, sourceActivity.GetType());
            return duplicator.Duplicate(name, copyType) as Activity;
        }

        /// <summary>
        /// Uses copyForm when it is non-empty, else copyLinks when that is non-empty, else false.
        /// For example, copyForm empty and copyLinks true yields true, and both empty yields false.
        /// </summary>
        private bool IsCopyElements(XElement root)
        {
            string copy = "false";
            if (root.Element("copyForm").Value != string.Empty)
            {
                copy = root.Element("copyForm").Value;
            }
            else if (root.Element("copyLinks").Value != string.Empty)
            {
                copy = root.Element("copyLinks").Value;
            }

            return bool.Parse(copy);
        }
        #endregion

    }
}
