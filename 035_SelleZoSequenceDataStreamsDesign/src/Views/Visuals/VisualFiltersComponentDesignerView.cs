/*
 * Base designer view for editing a data view's where-clause parameters in a grid.
 * Editor.Assignments holds one ParameterFilterAssignment per parameter; on first render it is
 * built from the data view's Where and WhereParameters, or the existing list is reused, and in
 * both cases it passes through the subclass's SyncQueryParametersAssignments before the grid is
 * bound. Grid handlers write each edit back into Assignments by the grid row's ItemIndex, and
 * changing the query empties the list. SetParameters later turns assignments back into where
 * parameters and expressions, and the helpers map parameters to a source type and a display value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Security.Utility;
using SelleZo.Sequence.Web.Extensions;
using SelleZo.Sequence.Web.UI;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Abstract to define Visual Filter WhereExpressionsand Parameters
    /// </summary>
    public abstract partial class VisualFiltersComponentDesignerView : VisualComponentDesignerView
    {
        #region Properties

        /// <summary>
        /// Subclasses override this to supply their grid; the base auto-property is never assigned
        /// here.
        /// </summary>
        protected virtual RadGrid VisualFiltersGrid { get; }

        #endregion

        /// <summary>
        /// Matches the edited assignments to the selected query's fields or parameters; each editor
        /// (table, service) gives its own rule, as in VisualFiltersEditorBase.
        /// </summary>
        protected abstract List<ParameterFilterAssignment> SyncQueryParametersAssignments(List<ParameterFilterAssignment> TargetParametersAssignments);

        #region Life Cycle Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!Initialized)
            {
                // Only the first render binds explicitly; later binds come through the grid's
                // NeedDataSource, which sets the source without calling DataBind.
                SetDataSource(VisualFiltersGrid, true, false);
                Initialized = true;
            }
        }

        #endregion

        #region Filter Grid Event Handlers

        protected virtual void OnEditorQueryChanged(object sender, EventArgs e)
        {
            // An empty list rather than null makes the next SetDataSource sync an empty list
            // instead of rebuilding assignments from the persisted where clause.
            Editor.Assignments = new List<ParameterFilterAssignment>();
        }

        protected virtual void OnExpressionParameterValueTextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            GridItem gridItem = (GridItem)textBox.NamingContainer;
            // Rows map to assignments by ItemIndex, and the entered value is stored trimmed of
            // surrounding whitespace.
            Editor.Assignments[gridItem.ItemIndex].Value = textBox.Text.Trim();
        }

        protected virtual void OnRequestParameterValueTextBoxTextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            GridItem gridItem = (GridItem)textBox.NamingContainer;
            Editor.Assignments[gridItem.ItemIndex].Value = textBox.Text.Trim();
        }

        protected void OnDashboardFilterParameterValueComboboxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox comboBox = (RadComboBox)sender;
            GridItem gridItem = (GridItem)comboBox.NamingContainer;
            Editor.Assignments[gridItem.ItemIndex].Value = comboBox.SelectedValue;
            // The empty message is set again after each selection so the combo keeps its prompt
            // text when cleared.
            comboBox.EmptyMessage = "Connect to Dashboard Filter";
        }

        #endregion

        #region Filter Grid View Handlers

        protected virtual void OnVisualFiltersGridItemDataBound(object sender, GridItemEventArgs e)
        {
        }

        protected void OnVisualFiltersGridItemCreated(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data items carry no parameter controls, so they are
            // skipped.
            GridDataItem item = e.Item as GridDataItem;
            if (item == null)
                return;

            // Runs on every item creation, postbacks included, so each recreated button gets its
            // client script again.
            AssignExpressionModalScript(item);
        }

        protected void OnVisualFiltersGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            SetDataSource(VisualFiltersGrid, false, false);
        }

        #endregion

        #region UI Methods

        protected string GetTypeIconImageUrl(EntityTypeKind kind)
        {
            // Icons are named after the enum value, so a kind K resolves to
            // ".../FieldTypes/K.png".
            return Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + kind.ToString() + ".png");
        }

        protected virtual void OnParameterSourceTypeDropdownListSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox comboBox = sender as RadComboBox;

            Guard.ArgumentNotNull("parameterSourceTypeDropdown", sender);
            GridItem gistItem = (GridItem)comboBox.NamingContainer;

            // The selected value holds the enum's integer, which is parsed and cast to
            // VisualSourceType.
            VisualSourceType selectedSourceType = (VisualSourceType)Int32.Parse(comboBox.SelectedValue);

            ParameterFilterAssignment parameterAssignment = Editor.Assignments[gistItem.ItemIndex];
            parameterAssignment.SourceType = selectedSourceType;

            gistItem.FindControl<TextBox>("ParameterNameTextBox");
            TextBox expressionCollectedWhereParamValue = gistItem.FindControl<TextBox>("ExpressionParameterValueTextBox");
            Button openWizardButton = gistItem.FindControl<Button>("ExpressionParameterValueButton");

            TextBox requestCollectedWhereParamValue = gistItem.FindControl<TextBox>("RequestParameterValueTextBox");


            RadComboBox dashboardFilterComboParam = gistItem.FindControl<RadComboBox>("DashboardFilterParameterValueCombobox");

            bool ShowExpressionTextAndButton = selectedSourceType == VisualSourceType.Expression;
            bool ShowRequestTextAndButton = selectedSourceType == VisualSourceType.Context;
            bool ShowDashboardFilterComboAndButton = selectedSourceType == VisualSourceType.DashboardFilter;
            bool ShowNoTextBoxOrComboBox = selectedSourceType == VisualSourceType.None;

            expressionCollectedWhereParamValue.Visible = ShowExpressionTextAndButton;
            // The expression wizard button appears only for expression sources and only to
            // administrators or developers.
            openWizardButton.Visible = ShowExpressionTextAndButton && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper);

            requestCollectedWhereParamValue.Visible = ShowRequestTextAndButton;

            dashboardFilterComboParam.Visible = ShowDashboardFilterComboAndButton;

            dashboardFilterComboParam.EmptyMessage = "Connect to Dashboard Filter";

            if (ShowRequestTextAndButton)
            {
                // A context source uses the assignment's field name as the request parameter name,
                // both in the textbox and in the stored value.
                requestCollectedWhereParamValue.Text = parameterAssignment.FieldName;
                parameterAssignment.Value = parameterAssignment.FieldName;
            }
            else if (ShowDashboardFilterComboAndButton || (ShowExpressionTextAndButton && (e.OldText == "None" || e.OldText == "Dashboard Filter")))
            {
                expressionCollectedWhereParamValue.Text = String.Empty;
                requestCollectedWhereParamValue.Text = String.Empty;
                parameterAssignment.Value = String.Empty;

            }
            else if (ShowNoTextBoxOrComboBox)
            {
                requestCollectedWhereParamValue.Text = String.Empty;
                // A None source stores the four-letter text "null" as its value, not an empty
                // string.
                parameterAssignment.Value = "null";
            }
        }

        #endregion

        #region Auxiliar Methods

        protected virtual void SetDataSource(RadGrid grid, bool bindData, bool resetUse)
        {
            if (Editor.Assignments == null)
            {
                List<ParameterFilterAssignment> whereParamAssignments = new List<ParameterFilterAssignment>();
                if (VisualWizardService.DataViewDefined)
                {
                    // Existing assignments are read only when the wizard reports a defined data
                    // view, which is cast to EntityModelDataView.
                    EntityModelDataView dataview = (EntityModelDataView)Component.DataViewReference.DataView;
                    if (dataview.Where != null)
                    {
                        // Each where statement is paired with the where parameter of the same
                        // name; Single throws if zero or several parameters share that name.
                        whereParamAssignments = (from ws in new VisualWhereExpressionBuilder.VisualWhereStatement(
                                                     dataview.Where,
                                                     dataview.WhereParameters,
                                                     VisualWizardService.GetSelectedQuery(Editor.SelectedQueryName))
                                                 select ws.GetParameterFilter(dataview.WhereParameters.Where(wp => wp.Name == ws.ParameterName).Single()))
                                                     .ToList();
                    }
                }
                Editor.Assignments = SyncQueryParametersAssignments(whereParamAssignments);
            }
            else
            {
                Editor.Assignments = SyncQueryParametersAssignments(Editor.Assignments);
            }

            // With resetUse set, every assignment is marked as used.
            if (resetUse) Editor.Assignments.ForEach(m => m.Use = true);

            // The grid shows assignments ordered by FieldName, while the list itself keeps its own
            // order.
            grid.DataSource = Editor.Assignments.OrderBy(m => m.FieldName);

            if (bindData) grid.DataBind();
        }


        protected string GetAvailableParameterName(List<ParameterFilterAssignment> currentFilterAssignments)
        {
            // Only non-null names count as used, but the candidate range below still spans every
            // assignment.
            List<string> currentlyUsedNames = currentFilterAssignments.Where(m => m.Name != null).Select(m => m.Name).ToList();

            // Candidates run from 1 to the assignment count; with names p1 and p3 the range is 1
            // to 2 and p2 is free, giving "p2". FirstOrDefault returns 0 when none is free,
            // because the range never contains 0.
            int firstAvailableConsecutiveName = Enumerable
                                                   .Range(1, currentFilterAssignments.Count)
                                                   .ToArray()
                                                   .FirstOrDefault(m => !currentlyUsedNames.Contains("p" + m));


            if (firstAvailableConsecutiveName != 0)
            {
                return "p" + firstAvailableConsecutiveName;
            }
            else
            {
                // With names p1 and p2 the range 1 to 2 is fully used, so the result is "p" plus
                // three, giving "p3"; an empty list gives "p1" here.
                return "p" + (currentlyUsedNames.Count + 1);
            }
        }

        protected VisualSourceType GetParameterSourceType(Type SourceType, SqExpression value)
        {
            if (SourceType == typeof(ExpressionParameter))
            {
                // An expression parameter without an expression counts as None rather than
                // Expression.
                if (value == null) return VisualSourceType.None;
                return VisualSourceType.Expression;
            }

            if (SourceType == typeof(ContextRequestParameter))
            {
                return VisualSourceType.Context;
            }

            if (SourceType == typeof(DashboardFilterParameter))
            {
                return VisualSourceType.DashboardFilter;
            }


            // Any type not matched above maps to None.
            return VisualSourceType.None;
        }

        protected string GetParameterValue(Parameter parameter)
        {
            if (parameter is ExpressionParameter)
            {
                // A null expression yields an empty string rather than null.
                return ((ExpressionParameter)parameter).Expression?.ToString() ?? string.Empty;
            }

            if (parameter is ContextRequestParameter)
            {
                return ((ContextRequestParameter)parameter).RequestParameterName;
            }

            if (parameter is DashboardFilterParameter)
            {
                // Dashboard filter parameters also keep their source in RequestParameterName.
                return ((DashboardFilterParameter)parameter).RequestParameterName;
            }

            return string.Empty;
        }

        internal void SetParameters<T, U>(EntityModelDataView dataView, List<ParameterFilterAssignment> assignments, VisualWhereExpressionBuilder.VisualWhereStatement whereExpressions)
            where T : IAssignmentBinder, new()
            where U : IParameterBinder<Parameter>, new()
        {
            if (assignments != null)
            {
                foreach (ParameterFilterAssignment assignment in assignments)
                {
                    // Each factory yields a where parameter and its expression, which are added in
                    // step so that their order matches the assignments; a null list adds nothing.
                    ParameterFactory<T, U> factory = new ParameterFactory<T, U>(assignment);
                    dataView.WhereParameters.Add(factory.WhereParameter);
                    whereExpressions.Add(factory.VisualWhereExpression);
                }
            }
        }

        #endregion

        #region Private Methods

        private void AssignExpressionModalScript(GridItem gridItem)
        {
            TextBox expressionCollectedWhereParamValue = gridItem.FindControl<TextBox>("ExpressionParameterValueTextBox");
            Button openWizardButton = gridItem.FindControl<Button>("ExpressionParameterValueButton");

            WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(Page, null, null);
            options.PageTitle = "Insert Data";
            options.WizardTitle = "Filter Expression";

            // The wizard writes the finished expression into this row's textbox, found by its
            // client ID.
            options.ClientValueControl = expressionCollectedWhereParamValue.ClientID;
            // Expressions over the context node's parameters are written in the core's object expression format.
            options.ExpressionFormat = SqExpressionFormat.Object;
            options.CancelPostBack = false;

            // The button's client click opens the wizard as a modal dialog, and because
            // CancelPostBack is false the click still posts back.
            openWizardButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
        }

        #endregion
    }
}
