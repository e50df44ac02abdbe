/*
 * Defines the serializable job command that schedules a workflow redirect. Its attributes point
 * the host to RedirectWorkerJobHandlerFactory as handler and to a web designer. Its only setting
 * is how many workflow instances go in one work batch.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    [System.ComponentModel.Designer("SelleZo.Sequence.Jobs.WorkflowRedirect.Design.Web.WorkflowRedirectCommandWebDesigner, SelleZo.Sequence.Jobs.WorkflowRedirect.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebDesigner))]
    [JobHandler("SelleZo.Sequence.Jobs.WorkflowRedirect.RedirectWorkerJobHandlerFactory, SelleZo.Sequence.Jobs.WorkflowRedirect, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [CommandMetadata("{278C9D2F-EB7F-4575-92C8-E0B2A17F284A}", true)]
    [DisplayName("Workflow Redirect (Preview)")]
    [Description("Create a Workflow Redirect Job")]
    [DataContract]
    public sealed class RedirectCommand : Command
    {
        public RedirectCommand()
        {
            // Default of 20 items per batch; RedirectWorkerJobHandlerFactory passes this value
            // into WorkOptions.
            WorkBatchSize = 20;
        }

        [DataMember]
        public int WorkBatchSize { get; set; }

        /// <summary>
        /// Always Single; the setter discards any assigned value, so the mode cannot be changed.
        /// </summary>
        public override JobHandlerContextMode HandlerContextMode { get => JobHandlerContextMode.Single; set { } }
    }
}
