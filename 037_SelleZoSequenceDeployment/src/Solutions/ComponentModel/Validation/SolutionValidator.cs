/*
 * Checks the solution definition inside a deployment package against the target system before
 * import. Validate loads the workflow elements file once and passes the document to three checks:
 * the solution ID and master workflow space, the OBS group IDs referenced anywhere in the
 * document, and every IfCondition expression. Each expression is parsed against the active
 * workflow of the master workflow space found by the first check. Every problem is appended to
 * context.Errors, and warnings make the result false just as errors do.
 */
using System;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Deployment.ComponentModel;
using SelleZo.Sequence.Deployment.ComponentModel.Validation;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System.Collections.Generic;
using System.Xml.Linq;
using SelleZo.Sequence.Deployment.Internal;
using ValidationErrorLevel = SelleZo.Sequence.ComponentModel.ValidationErrorLevel;

namespace SelleZo.Sequence.Deployment.Solutions.ComponentModel.Validation
{
    internal sealed class SolutionValidator : DeploymentValidator
    {
        internal SolutionValidator(DeploymentPackage package)
            : base(package)
        {
        }

        internal override bool Validate(ValidationContext context)
        {
            bool isValid = true;
            XDocument doc = null;

            // Without the workflow elements file nothing else can be checked, so a single error is
            // reported.
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                try
                {
                    var service = ((IServiceProviderEx)((IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine)))).GetService<IWorkflowDefinitionService>();

                    using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        doc = XDocument.Load(reader);
                    }

                    WorkflowSpace workflowSpace;
                    // The single & makes all three checks run and report even when an earlier one
                    // fails. C# evaluates operands left to right, so the first call assigns
                    // workflowSpace before the third argument reads it. If no space was found, a
                    // null workflow makes ValidateWorkflowVariables warn about each condition
                    // instead of parsing it.
                    isValid = ValidateMasterWorkflowSpace(context, service, doc, out workflowSpace)
                                & ValidateResources(context, doc)
                                & ValidateWorkflowVariables(context, service, doc, workflowSpace == null ? null : workflowSpace.ActiveWorkflow);
                }
                catch (Exception ex)
                {
                    // An exception thrown by any check stops the remaining ones, and only its
                    // message is reported.
                    isValid = false;
                    var error = new ValidationError(ex.Message, ValidationErrorLevel.Error, "solution validator");
                    context.Errors.Add(error);
                }
            }
            else
            {
                isValid = false;
                var error = new ValidationError(String.Format("The file {0} does not exist in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Error, "solution validator", "KB000006", "Deployment Errors/KB000006.aspx");
                context.Errors.Add(error);
            }

            return isValid;
        }

        /// <summary>
        /// Reads the solution's Id and MasterWorkflow/ToId elements and reports a missing or
        /// malformed value for either. It then confirms that the workflow space exists on the
        /// target and is not already the master workflow space of a different solution.
        /// workflowSpace receives the space that was found.
        /// </summary>
        private bool ValidateMasterWorkflowSpace(ValidationContext context, IWorkflowDefinitionService service, XDocument doc, out WorkflowSpace workflowSpace)
        {
            bool isValid = true;
            workflowSpace = null;
            string workflowSpaceIdString = null;

            // Matches the first child of the root whose local name ends in "Solution", in any
            // namespace.
            var solutionElement = doc.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Solution"));
            if (solutionElement != null)
            {
                // MasterWorkflow is optional: when it is absent, workflowSpaceIdString stays null,
                // workflowSpaceId stays empty, and none of the workflow space checks below apply.
                var masterWorkflowElement = solutionElement.Element(metadata + "MasterWorkflow");

                var solutionIdElement = solutionElement.Element(metadata + "Id");
                Guid solutionId = Guid.Empty;
                // A missing Id element and an unparsable one are reported with different knowledge
                // base articles.
                if (solutionIdElement != null)
                {
                    if (GuidUtil.TryParse(solutionIdElement.Value, out solutionId) == false)
                    {
                        isValid = false;
                        var error = new ValidationError(String.Format("Invalid solution ID {0}.", solutionIdElement.Value), ValidationErrorLevel.Error, "solution validator", "KB000024", "Deployment Errors/KB000024.aspx");
                        context.Errors.Add(error);
                    }
                }
                else
                {
                    isValid = false;
                    var error = new ValidationError("Invalid solution definition. The ID of the solution is not defined.", ValidationErrorLevel.Error, "solution validator", "KB000029", "Deployment Errors/KB000029.aspx");
                    context.Errors.Add(error);
                }

                if (masterWorkflowElement != null)
                {
                    var workflowSpaceIdElement = masterWorkflowElement.Element(metadata + "ToId");
                    if (workflowSpaceIdElement != null)
                    {
                        workflowSpaceIdString = workflowSpaceIdElement.Value;
                    }
                    else
                    {
                        isValid = false;
                        var error = new ValidationError("Invalid master workflow definition in the solution. The ID of the workflow space is not defined.", ValidationErrorLevel.Error, "solution validator", "KB000029", "Deployment Errors/KB000029.aspx");
                        context.Errors.Add(error);
                    }
                }

                Guid workflowSpaceId = Guid.Empty;
                // The parse is attempted only when a ToId value was found.
                if (workflowSpaceIdString != null && GuidUtil.TryParse(workflowSpaceIdString, out workflowSpaceId) == false)
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("Invalid master workflow space ID {0}.", workflowSpaceIdString), ValidationErrorLevel.Error, "solution validator", "KB000024", "Deployment Errors/KB000024.aspx");
                    context.Errors.Add(error);
                }

                // The lookup runs only for a parsed, non-empty ID. A workflow space missing from
                // the target is reported as a warning, yet it still makes the result false.
                if (workflowSpaceIdString != null && workflowSpaceId != Guid.Empty && service.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace) == false)
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("The solution being imported requires the workflow space ({0}) that does not exist in the target system.", workflowSpaceIdString), ValidationErrorLevel.Warning, "solution validator", "KB000024", "Deployment Errors/KB000024.aspx");
                    context.Errors.Add(error);
                }

                // Solution master workflow space is contained in another solution.
                if (workflowSpaceId != Guid.Empty
                        && service.Solutions.Any(s => s.Id != solutionId && s.MasterWorkflow != null && s.MasterWorkflow.ToId == workflowSpaceId))
                {
                    // Solutions that carry the imported solution's own ID are skipped, so
                    // reimporting a solution over an existing copy that already owns this workflow
                    // space passes this check.
                    isValid = false;
                    var error = new ValidationError(String.Format("The master workflow space ({0}) that is defined in the solution being imported is defined as a master workflow in another solution on the target system.", workflowSpaceIdString), ValidationErrorLevel.Error, "solution validator", "KB000024", "Deployment Errors/KB000024.aspx");
                    context.Errors.Add(error);
                }
            }
            else
            {
                isValid = false;
                var error = new ValidationError("There is no definition of a solution in this package.", ValidationErrorLevel.Error, "solution validator", "KB000029", "Deployment Errors/KB000029.aspx");
                context.Errors.Add(error);
            }

            return isValid;
        }

        /// <summary>
        /// Collects every GroupId element anywhere in the document and warns about values that are
        /// not integers. Each distinct ID is then looked up in the OBS service, with a warning for
        /// any group the target lacks.
        /// </summary>
        private bool ValidateResources(ValidationContext context, XDocument doc)
        {
            bool isValid = true;
            IObsService service = (((IServiceProviderEx)((IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine))))).GetService<IObsService>();

            var groupIds = doc.Root.Descendants(metadata + "GroupId");

            int groupId = 0;
            // The set removes duplicates so each group is looked up once. For example, GroupId
            // values 5, 5 and x give one warning for x and a single lookup of 5.
            HashSet<int> groupsToCheck = new HashSet<int>();
            foreach (var id in groupIds)
            {
                if (Int32.TryParse(id.Value, out groupId))
                {
                    groupsToCheck.Add(groupId);
                }
                else
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("The id {0} is not a valid group id.", id.Value), ValidationErrorLevel.Warning, "solution validator", "KB000028", "Deployment Errors/KB000028.aspx");
                    context.Errors.Add(error);
                }

            }

            foreach (var id in groupsToCheck)
            {
                // A null result means the group does not exist on the target.
                var group = service.GetGroupById(id);
                if (group == null)
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("The OBS group with id {0} does not exist in the target system.", id), ValidationErrorLevel.Warning, "solution validator", "KB000025", "Deployment Errors/KB000025.aspx");
                    context.Errors.Add(error);
                }
            }

            return isValid;
        }

        /// <summary>
        /// For each IfCondition element, reads its Type as an SqExpressionFormat name and its Body
        /// text, builds the expression and parses it against the given workflow. Every failure is a
        /// warning and makes the result false.
        /// </summary>
        private bool ValidateWorkflowVariables(ValidationContext context, IWorkflowDefinitionService service, XDocument doc, Workflow workflow)
        {
            bool isValid = true;

            var expressions = doc.Root.Descendants(metadata + "IfCondition");
            foreach (var expression in expressions)
            {
                try
                {
                    // Enum.Parse throws for a name that is not a member, and a missing Type or
                    // Body element throws when Value is read. Both cases land in the outer catch.
                    var expressionType = (SqExpressionFormat)Enum.Parse(typeof(SqExpressionFormat), expression.Element(metadata + "Type").Value);
                    var expressionString = expression.Element(metadata + "Body").Value;

                    var expressionObject = SqExpression.Create(expressionString, expressionType);

                    try
                    {
                        if (workflow != null)
                        {
                            // A Parse failure lands in the inner catch and is reported with the
                            // expression text.
                            expressionObject.Parse(workflow);
                        }
                        else
                        {
                            // Without a workflow no expression can be parsed, so each condition
                            // produces its own warning.
                            isValid = false;
                            var error = new ValidationError(String.Format("The expression {0} cannot be evaluated. The solution being imported requires a workflow space that does not exist in the target system.", expressionString), ValidationErrorLevel.Warning, "solution validator", "KB000026", "Deployment Errors/KB000026.aspx");
                            context.Errors.Add(error);
                        }
                    }
                    catch (Exception)
                    {
                        isValid = false;
                        var error = new ValidationError(String.Format("The expression {0} cannot be evaluated. Check if all the parts of the expression are defined.", expressionString), ValidationErrorLevel.Warning, "solution validator", "KB000026", "Deployment Errors/KB000026.aspx");
                        context.Errors.Add(error);
                    }
                }
                catch (Exception)
                {
                    isValid = false;
                    var error = new ValidationError(String.Format("An expression in one of the conditions cannot be evaluated because it was not defined properly."), ValidationErrorLevel.Warning, "solution validator", "KB000030", "Deployment Errors/KB000030.aspx");
                    context.Errors.Add(error);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Shared by every element lookup in this class. All metadata elements are read in this
        /// namespace, while the solution element itself is matched by local name only.
        /// </summary>
        static XNamespace metadata = "http://galvirix.com/sequence/2008/03/metadata";
    }
}
