/*
 * Designer view that edits a DataManipulationActivity's transaction and row-limit settings through
 * checkboxes and text boxes. On the first load, while Initialized is false, it copies the
 * activity's values into the controls, and on later postbacks the controls keep what the user
 * entered. SaveTo reads the controls back through the typed properties and writes them onto the
 * activity, so the text boxes must hold integers by then. Turning the transaction checkbox off
 * resets the timeout text to 180 and disables that box.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataActivityTransactionDetails : ActivityDesignerView
    {
        internal bool TransactionEnabled
        {
            get { return EnableTransactionCheckBox.Checked; }
            set { EnableTransactionCheckBox.Checked = value; }
        }


        internal int TransactionTimeout
        {
            // int.Parse throws on empty or non-numeric text, so this should only be read once the
            // timeout validators have passed.
            get { return int.Parse(TransactionTimeoutTextBox.Text); }
            set { TransactionTimeoutTextBox.Text = value.ToString(); }
        }


        internal int MaximumRows
        {
            get { return int.Parse(MaximumRowsToProcessTextBox.Text); }
            set { MaximumRowsToProcessTextBox.Text = value.ToString(); }
        }


        internal bool FailOnMaximumRows
        {
            get { return FailOnMaximumRowsCheckBox.Checked; }
            set { FailOnMaximumRowsCheckBox.Checked = value; }
        }


        /// <summary>
        /// The cast throws InvalidCastException for any other activity type; each value is parsed
        /// through the properties, e.g. a timeout box holding "60" sets TransactionTimeout to 60.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            // transactions relevant
            DataManipulationActivity dataActivity = (DataManipulationActivity)workflowElement;
            dataActivity.TransactionTimeout = TransactionTimeout;
            dataActivity.EnableTransaction = TransactionEnabled;
            dataActivity.FailOnMaximumRows = FailOnMaximumRows;
            dataActivity.MaximumRowsToProcess = MaximumRows;
        }


        protected override void OnLoad(EventArgs e)
        {
            // Without this guard, every postback would overwrite the user's edits with the values
            // stored on the activity.
            if (Initialized == false)
            {
                DataManipulationActivity dataActivity = (DataManipulationActivity)Host.WorkflowElement;

                EnableTransactionCheckBox.Checked = dataActivity.EnableTransaction;
                TransactionTimeoutTextBox.Text = dataActivity.TransactionTimeout.ToString();
                MaximumRowsToProcessTextBox.Text = dataActivity.MaximumRowsToProcess.ToString();
                FailOnMaximumRowsCheckBox.Checked = dataActivity.FailOnMaximumRows;
                // Reads the checkbox set just above, so the timeout box starts disabled when the
                // activity has transactions off.
                TransactionTimeoutTextBox.Enabled = TransactionEnabled;

                Initialized = true;
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            bool initialized = Initialized;
        }


        protected void OnEnableTransactionCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (EnableTransactionCheckBox.Checked == true)
            {
                TransactionTimeoutTextBox.Enabled = true;
            }
            else
            {
                // Resetting to 180 keeps a parseable number in the box, so TransactionTimeout
                // still parses in SaveTo while the box is disabled.
                TransactionTimeoutTextBox.Text = "180";
                TransactionTimeoutTextBox.Enabled = false;
            }
        }
    }
}
