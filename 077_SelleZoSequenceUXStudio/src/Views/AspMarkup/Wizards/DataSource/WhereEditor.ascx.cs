/*
 * View for building the where clause of an entity data source: the user picks a field, an operator
 * and a parameter, previews the expression and adds it to a list shown in a grid. A configure
 * object set through Register holds the logic and calls back through
 * IEntityDataSourceConfigureWhereView to fill operators, enable the parameter editor and set
 * previews. This class reports field choices to it through SelectWhereField. The statement is kept
 * in a second view-state slot, and the field list and a first-render flag live in ViewState.
 * UpdatePanels are refreshed by hand so each change redraws only its part of the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    public partial class WhereEditor : UserControl, IEntityDataSourceConfigureWhereView
    {
        #region Private Fields

        /// <summary>
        /// Set by Register, and field selections are forwarded to it. As a plain field it is not
        /// kept in view state, so it has to be set on every request before a field change is
        /// handled.
        /// </summary>
        private IEntityDataSourceConfigureWhere configure;
        /// <summary>
        /// Holds either the statement passed to Initialize or one created on demand by
        /// WhereStatement.
        /// </summary>
        private EntityDataSourceWhereStatement whereStatement;

        #endregion Private Fields

        #region Private Controls

        protected Label InstructionLabel;

        protected UpdatePanel WhereFieldsUpdatePanel;

        protected Label WhereFieldsLabel;

        protected RadComboBox WhereFieldsComboBox;

        protected Label WhereOperatorLabel;

        protected RadComboBox WhereOperatorComboBox;

        protected UpdatePanel ParameterEditorUpdatePanel;

        protected ParameterEditor ParameterEditor;

        protected WhereExpression WhereExpression;

        protected UpdatePanel WhereStatementUpdatePanel;

        protected RadGrid WhereStatementGrid;

        protected Label PreviewLabel;

        protected Button RemoveParameterButton;

        #endregion Private Controls

        #region Properties

        /// <summary>
        /// Creates an empty statement with view-state tracking on if none was given, so
        /// LoadViewState always has an object to restore into.
        /// </summary>
        private EntityDataSourceWhereStatement WhereStatement
        {
            get
            {
                if (whereStatement == null)
                {
                    whereStatement = new EntityDataSourceWhereStatement();
                    ((IStateManager)whereStatement).TrackViewState();
                }
                return whereStatement;
            }
        }

        /// <summary>
        /// Fields offered in the field combo box, in the same order as its items after the blank
        /// first item.
        /// </summary>
        private List<EntityDataSourceWhereField> WhereFields
        {
            get
            {
                return this.ViewState.Get<List<EntityDataSourceWhereField>>("whereFields");
            }
            set
            {
                this.ViewState.Set<List<EntityDataSourceWhereField>>("whereFields", value);
            }
        }

        /// <summary>
        /// Limits the OnPreRender setup to the first render. The flag survives postbacks in view
        /// state.
        /// </summary>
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

        #endregion Properties

        #region Control Lifecycle Event Handlers

        /// <summary>
        /// Restores view-state information from a previous request that was saved with the <see cref="M:System.Web.UI.Control.SaveViewState" /> method.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Object" /> that represents the control state to be restored.</param>
        protected override void LoadViewState(object savedState)
        {
            // Reads the two-slot array written by SaveViewState.
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                if (state[0] != null)
                {
                    base.LoadViewState(state[0]);
                }
                // If Initialize has not supplied a statement, reading WhereStatement creates a
                // blank one to receive the saved state.
                if (state[1] != null)
                {
                    ((IStateManager)WhereStatement).LoadViewState(state[1]);
                }
            }
        }

        /// <summary>
        /// Saves any state that was modified after the <see cref="M:System.Web.UI.Control.TrackViewState" /> method was invoked.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the control state to be restored.
        /// </returns>
        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            object[] allStates = new object[2];
            allStates[0] = baseState;
            // WhereStatement creates a statement when needed, so slot 1 is always written.
            if (WhereStatement != null)
            {
                allStates[1] = ((IStateManager)WhereStatement).SaveViewState();
            }

            return allStates;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Event handlers are not kept between requests, so both are wired on every load.
            ParameterEditor.ParameterChanged += OnParameterEditorParameterChanged;
            WhereExpression.AddParameter += OnWhereExpressionAddParameter;
        }

        protected void OnWhereFieldsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Item 0 is the blank entry added by PopulateWhereFields, so item n maps to
            // WhereFields[n - 1]. For example, index 2 selects WhereFields[1], and index 0 passes
            // null to clear the selection.
            int index = WhereFieldsComboBox.SelectedIndex;
            EntityDataSourceWhereField whereField = null;
            if (index > 0)
            {
                whereField = WhereFields[index - 1];
            }
            // The configure object is notified first. The preview is then rebuilt from whatever
            // the combo boxes and the parameter editor show afterwards.
            configure.SelectWhereField(whereField);
            UpdateWhereExpressionValue();
        }

        protected void OnWhereOperatorComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            UpdateWhereExpressionValue();
        }

        protected void OnWhereStatementGridSelectedIndexChanged(object sender, EventArgs e)
        {
            // Removal needs a selected row, so the button is enabled only here and turned off
            // again after each rebind.
            RemoveParameterButton.Enabled = true;
            WhereStatementUpdatePanel.Update();
        }

        protected void OnWhereStatementGridItemDataBound(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data rows fail one of the casts and are skipped.
            EntityDataSourceWhereExpression whereExpression = e.Item.DataItem as EntityDataSourceWhereExpression;
            GridDataItem item = e.Item as GridDataItem;
            if (whereExpression != null && item != null)
            {
                Label expressionLabel = item["ExpressionColumn"].FindControl("ExpressionLabel") as Label;
                Label valueLabel = item["ValueColumn"].FindControl("ValueLabel") as Label;
                expressionLabel.Text = whereExpression.ToString();
                bool hasValue;
                // The value column shows the preview text of the parameter stored under the
                // expression's parameter name. The HasValue flag is not used here.
                valueLabel.Text = ParameterSourceEditor.GetParameterExpression(WhereStatement.Parameters[whereExpression.ParameterName], out hasValue);
            }
        }

        protected void OnRemoveParameterButtonClick(object sender, EventArgs e)
        {
            // Uses the first selected row's position as an index into the statement. The positions
            // match because in this class the grid is always bound directly to WhereStatement.
            int index = WhereStatementGrid.SelectedItems[0].ItemIndex;
            WhereStatement.RemoveExpression(WhereStatement[index]);
            WhereStatementGrid.DataSource = WhereStatement;
            // Rebinding drops the selection, so the button is disabled to match.
            WhereStatementGrid.DataBind();
            RemoveParameterButton.Enabled = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs once: it disables the parameter editor, fills the field list and binds the
            // grid. Later postbacks skip this block.
            if (!Initialized)
            {
                Initialized = true;
                ParameterEditor.Enabled = false;

                PopulateWhereFields();

                WhereStatementGrid.DataSource = WhereStatement;
                WhereStatementGrid.DataBind();
            }
        }

        #endregion Control Lifecycle Event Handlers

        #region Private Methods

        private void PopulateWhereFields()
        {
            // The blank first item stands for no field and moves every real field to its list
            // index plus one.
            WhereFieldsComboBox.Items.Add(new RadComboBoxItem());
            foreach (var field in WhereFields)
            {
                // The name is used as both text and value, so SelectedValue hands the field name
                // to the where expression.
                WhereFieldsComboBox.Items.Add(new RadComboBoxItem(field.Name, field.Name));
            }
        }

        private void OnParameterEditorParameterChanged(object sender, EventArgs e)
        {
            UpdateWhereExpressionValue();
        }

        private void OnWhereExpressionAddParameter(object sender, EventArgs e)
        {
            // The editor's parameter object goes into the statement itself, and the expression
            // refers to it by name.
            Parameter parameter = ParameterEditor.Parameter;
            EntityDataSourceWhereExpression whereExpression = new EntityDataSourceWhereExpression(
                WhereFieldsComboBox.SelectedValue,
                WhereOperatorComboBox.SelectedValue,
                parameter.Name);
            WhereStatement.Add(whereExpression);
            WhereStatement.Parameters.Add(parameter);
            // Resetting to the blank item and telling the configure object that no field is
            // selected sets the view back to its starting state for the next expression.
            WhereFieldsComboBox.SelectedIndex = 0;
            configure.SelectWhereField(null);
            WhereStatementGrid.DataSource = WhereStatement;
            WhereStatementGrid.DataBind();
            RemoveParameterButton.Enabled = false;
            // Both update panels are refreshed so the reset combo box and the new grid row reach
            // the page on a partial postback.
            WhereFieldsUpdatePanel.Update();
            WhereStatementUpdatePanel.Update();
        }

        /// <summary>
        /// Builds a preview only when a real field is selected. CanAdd follows the HasValue flag,
        /// so adding stays blocked until the parameter's required setting is filled in. For
        /// example, a FormParameter with an empty FormField gives the prompt text and CanAdd false.
        /// </summary>
        private void UpdateWhereExpressionValue()
        {
            if (WhereFieldsComboBox.SelectedIndex > 0)
            {
                Parameter parameter = ParameterEditor.Parameter;
                EntityDataSourceWhereExpression whereExpression = new EntityDataSourceWhereExpression(
                    WhereFieldsComboBox.SelectedValue,
                    WhereOperatorComboBox.SelectedValue,
                    parameter.Name);
                WhereExpression.Expression = whereExpression.ToString();
                bool hasValue;
                WhereExpression.Value = ParameterSourceEditor.GetParameterExpression(parameter, out hasValue);
                WhereExpression.CanAdd = hasValue;
            }
            else
            {
                WhereExpression.Expression = string.Empty;
                WhereExpression.Value = string.Empty;
            }
        }

        #endregion Private Methods

        #region IEntityDataSourceConfigureWhereView Members

        EntityDataSourceWhereField IEntityDataSourceConfigureWhereView.CurrentField
        {
            get
            {
                // Index 0 is the blank item and means no field. Any other index is shifted by one,
                // as in the combo box.
                if (WhereFieldsComboBox.SelectedIndex == 0)
                {
                    return null;
                }
                return WhereFields[WhereFieldsComboBox.SelectedIndex - 1];
            }
        }

        List<EntityDataSourceWhereField> IEntityDataSourceConfigureWhereView.WhereFields
        {
            get { return WhereFields; }
        }

        EntityDataSourceWhereStatement IEntityDataSourceConfigureWhereView.WhereStatement
        {
            get { return WhereStatement; }
        }

        void IEntityDataSourceConfigureWhereView.SetWhereExpressionPreview(string preview)
        {
            WhereExpression.Expression = preview;
        }

        void IEntityDataSourceConfigureWhereView.SetParameterValuePreview(string preview)
        {
            WhereExpression.Value = preview;
        }

        void IEntityDataSourceConfigureWhereView.SetParametersEnabled(bool enabled)
        {
            if (enabled)
            {
                // Asks the statement for a parameter name, passing the selected field name. The
                // editor then starts on a plain static parameter with that name.
                string parameterName = WhereStatement.GetValidParameterName(WhereFieldsComboBox.SelectedValue);
                ParameterEditor.Parameter = new Parameter();
                ParameterEditor.Parameter.Name = parameterName;
            }
            else
            {
                // Disabling also replaces the parameter with a blank static one, so no earlier
                // values remain.
                ParameterEditor.Parameter = new Parameter();
            }
            ParameterEditor.Enabled = enabled;
            // Refreshes only the parameter editor's update panel.
            ParameterEditorUpdatePanel.Update();
        }

        void IEntityDataSourceConfigureWhereView.SetWhereFields(List<string> whereFields)
        {
            foreach (string whereField in whereFields)
            {
                WhereFieldsComboBox.Items.Add(new RadComboBoxItem(whereField));
            }
        }

        void IEntityDataSourceConfigureWhereView.SetOperators(List<EntityDataSourceOperators> operators)
        {
            // Cleared first so each call replaces the operator list. Text and value are both the
            // enum name.
            WhereOperatorComboBox.Items.Clear();
            foreach (EntityDataSourceOperators oper in operators)
            {
                RadComboBoxItem item = new RadComboBoxItem(oper.ToString(), oper.ToString());
                WhereOperatorComboBox.Items.Add(item);
            }
        }

        void IEntityDataSourceConfigureWhereView.SetOperatorsEnabled(bool enabled)
        {
            if (!enabled)
            {
                // The selection is cleared before the items, so no old operator stays selected for
                // the next preview.
                WhereOperatorComboBox.SelectedIndex = -1;
                WhereOperatorComboBox.Items.Clear();
            }
            WhereOperatorComboBox.Enabled = enabled;
            WhereOperatorLabel.Enabled = enabled;
        }

        void IEntityDataSourceConfigureWhereView.SetParameterEditorToShow(bool show)
        {
        }

        void IEntityDataSourceConfigureWhereView.SetExpressionPreviewEnabled(bool enabled)
        {
            if (!enabled)
            {
                WhereExpression.Expression = string.Empty;
                WhereExpression.Value = string.Empty;
            }
            WhereExpression.Enabled = enabled;
        }

        void IEntityDataSourceConfigureWhereView.Register(IEntityDataSourceConfigureWhere config)
        {
            configure = config;
        }

        void IEntityDataSourceConfigureWhereView.Initialize(EntityDataSourceWhereStatement statement, List<EntityDataSourceWhereField> where)
        {
            // Takes the given statement as is, replacing any created on demand. The field list
            // goes into view state so it survives postbacks.
            this.whereStatement = statement;
            WhereFields = where;
        }

        #endregion IEntityDataSourceConfigureWhereView Members
    }
}
