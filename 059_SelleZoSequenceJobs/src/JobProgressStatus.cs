/*
 * A progress report with an optional completion percentage and optional status text. Either value
 * can be set through a constructor or changed later.
 */
namespace SelleZo.Sequence.Jobs
{
    public class JobProgressStatus
    {
        private string status;
        /// <summary>
        /// -1 means no percentage was given, so the parameterless and status-only constructors
        /// leave it unset. Neither constructors nor the setter check the range.
        /// </summary>
        private int percentComplete = -1;

        public JobProgressStatus()
        {
        }
        public JobProgressStatus(int percentComplete)
        {
            this.percentComplete = percentComplete;
        }
        public JobProgressStatus(string status)
        {
            this.status = status;
        }
        public JobProgressStatus(int percentComplete, string status)
        {
            this.percentComplete = percentComplete;
            this.status = status;
        }

        public int PercentComplete
        {
            get { return percentComplete; }
            set { percentComplete = value; }
        }
        public string Status
        {
            get { return status; }
            set { status = value; }

        }
    }
}
