using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The stage settings of a workflow: the stage set its instances move through and whether
    /// the stage is shown to users.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStageDefinition : WorkflowElement
    {
        public string StageSetName
        {
            get { return Get("StageSetName", string.Empty); }
            set { Set("StageSetName", value); }
        }

        public bool UIVisible
        {
            get { return Get<bool>("UIVisible"); }
            set { Set("UIVisible", value); }
        }

        public override string ToString()
        {
            return StageSetName;
        }
    }
}
