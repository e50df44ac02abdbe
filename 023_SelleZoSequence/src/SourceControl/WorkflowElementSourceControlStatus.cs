using System;

namespace SelleZo.Sequence.SourceControl
{
    /// <summary>
    /// Whether a workflow element is checked out, and to whom (user id 0: nobody).
    /// </summary>
    [Serializable]
    public class WorkflowElementSourceControlStatus
    {
        public WorkflowElementSourceControlStatus()
        {
        }

        public WorkflowElementSourceControlStatus(int checkedOutByUserId)
        {
            this.CheckedOutByUserId = checkedOutByUserId;
        }

        public int CheckedOutByUserId { get; set; }

        public bool IsCheckedOut
        {
            get { return this.CheckedOutByUserId != 0; }
        }
    }
}
