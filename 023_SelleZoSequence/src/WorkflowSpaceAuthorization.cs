using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// How access to the workflows of a space is decided.
    /// </summary>
    [Serializable]
    public sealed class WorkflowSpaceAuthorization : WorkflowElement
    {
        public WorkflowSpaceAuthorizationMode AuthorizationMode
        {
            get { return Get<WorkflowSpaceAuthorizationMode>("AuthorizationMode"); }
            set { Set("AuthorizationMode", value); }
        }
    }
}
