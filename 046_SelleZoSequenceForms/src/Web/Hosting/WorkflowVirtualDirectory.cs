/*
 * Presents one workflow as a virtual directory with one subdirectory for each activity that is a
 * form definition, named by the escaped activity name. The subdirectories are built anew on every
 * enumeration, and all other activities are skipped.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    sealed class WorkflowVirtualDirectory : FormVirtualDirectory
    {
        private Workflow workflow;

        internal WorkflowVirtualDirectory(Workflow workflow, string virtualPath)
            : base(virtualPath)
        {
            this.workflow = workflow;
        }

        protected override IEnumerable<FormVirtualDirectory> VirtualDirectories
        {
            get
            {
                foreach (Activity definition in workflow.Activities)
                {
                    if (definition is IFormDefinition)
                    {
                        yield return new FormDefinitionVirtualDirectory((IFormDefinition)definition, VirtualPathUtilityEx.Combine(VirtualPath, VirtualPathUtilityEx.EscapeName(definition.Name)));
                    }
                }
            }
        }
    }
}
