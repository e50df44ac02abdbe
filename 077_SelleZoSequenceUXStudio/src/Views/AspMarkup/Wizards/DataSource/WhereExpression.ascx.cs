/*
 * Shows a where expression and its parameter value as previews and offers an Add button that
 * raises AddParameter. The owner sets Expression, Value and CanAdd. Each change to Expression or
 * Value clears the Initialized flag, so the next render copies both into the text boxes and
 * refreshes the update panel. All settings are stored in ViewState and survive postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    public class WhereExpression : UserControl
    {
        #region Private Controls

        protected UpdatePanel ExpressionEditorUpdatePanel;

        protected System.Web.UI.WebControls.Label ExpressionPreviewLabel;

        protected System.Web.UI.WebControls.TextBox ExpressionTextBox;

        protected System.Web.UI.WebControls.Label ValuePreviewLabel;

        protected System.Web.UI.WebControls.TextBox ValueTextBox;

        protected Button AddExpressionButton;

        #endregion Private Controls

        internal event EventHandler<EventArgs> AddParameter;

        #region Public Properties

        internal string Expression
        {
            get
            {
                return this.ViewState.Get<string>("expression", string.Empty);
            }
            set
            {
                // Clearing Initialized makes the next OnPreRender copy the new text into the
                // boxes.
                this.Initialized = false;
                this.ViewState.Set<string>("expression", value);
            }
        }

        internal string Value
        {
            get
            {
                return this.ViewState.Get<string>("value", string.Empty);
            }
            set
            {
                this.Initialized = false;
                this.ViewState.Set<string>("value", value);
            }
        }

        internal bool CanAdd
        {
            get
            {
                return this.ViewState.Get<bool>("canAdd");
            }
            set
            {
                this.ViewState.Set<bool>("canAdd", value);
            }
        }

        public bool Enabled
        {
            get
            {
                return this.ViewState.Get<bool>("enabled", true);
            }
            set
            {
                this.ViewState.Set<bool>("enabled", value);
            }
        }

        private bool Initialized
        {
            get
            {
                return this.ViewState.Get<bool>("initialized");
            }
            set
            {
                this.ViewState.Set<bool>("initialized", value);
            }
        }

        #endregion Public Properties

        #region Control Lifecycle Event Handlers

        /// <summary>
        /// Raises the <see cref="E:PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The text boxes and the update panel are touched only after Expression or Value
            // changed, so the panel is refreshed only when a preview actually changed.
            if (!Initialized)
            {
                Initialized = true;
                ExpressionTextBox.Text = Expression;
                ValueTextBox.Text = Value;

                ExpressionEditorUpdatePanel.Update();
            }

            // The button needs a non-empty expression and value, the control enabled and CanAdd
            // set. For example, an empty Value keeps it off even when CanAdd is true.
            AddExpressionButton.Enabled = (!string.IsNullOrEmpty(Expression) && 
                !string.IsNullOrEmpty(Value))
                && Enabled && CanAdd;
            ExpressionPreviewLabel.Enabled = Enabled;
            ExpressionTextBox.Enabled = Enabled;
            ValuePreviewLabel.Enabled = Enabled;
            ValueTextBox.Enabled = Enabled;
        }

        protected void OnAddExpressionButtonClick(object sender, EventArgs e)
        {
            // The owner wires this event on each load. With no subscriber the click does nothing.
            if (AddParameter != null)
            {
                AddParameter(this, EventArgs.Empty);
            }
        }

        #endregion Control Lifecycle Event Handlers
    }
}
