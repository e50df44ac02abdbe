using SelleZo.Sequence.Jobs.BuiltInCommands.ComponentModel;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.BuiltInCommands
{
    /// <summary>
    /// Represents a command to start a Sequence Workflow instance.
    /// </summary>
    [DataContract]
    [DisplayName("Start Workflow")]
    [Description("Starts a new workflow according to a schedule")]
    [JobHandler("SelleZo.Sequence.Jobs.BuiltInCommands.StartWorkflowJobHandler, SelleZo.Sequence.Jobs.BuiltInCommands, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"), CommandMetadata("{B25B1602-FFB0-4258-9311-042FC68667AB}", true)]
    [Designer(DesignerConstants.StartWorkflowJobDesigner, typeof(SelleZo.Sequence.ComponentModel.IWebDesigner))]
    public sealed class StartWorkflowCommand : Command
    {
        //*************************************
        #region DataContract properties

        /// <summary>
        /// Gets or sets a value of WorkflowSpace id.
        /// </summary>
        [DataMember]
        public Guid WorkflowSpaceId { get; set; }

        #endregion
        //*************************************
    }
}
