/*
 * Base view for grid editors that keep a list of parameter filter assignments on the shared
 * Editor. On first pre-render, SetDataSource builds the list from the editor's assignments or, if
 * there are none, from the attached data view's Where clause. It passes the list through the
 * subclass's SyncQueryParametersAssignments and binds it to the grid. Row events write values and
 * source types back to the assignment at the row's item index, so grid rows and list entries must
 * stay in the same order. Each data row gets a script that opens an expression wizard.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.Expressions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using static SelleZo.Sequence.DataStreams.WhereExpressionBuilder;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public abstract class VisualFiltersEditorBase : VisualComponentDesignerView
    {
        /// <summary>
        /// Subclasses override this to supply their grid. The base getter has no setter or
        /// initializer, so it returns null.
        /// </summary>
        protected virtual RadGrid VisualFiltersGrid { get; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Lets subclasses react to query changes through OnEditorQueryChanged, which does
            // nothing here.
            Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Initialized limits the explicit bind to the first render; later rebinds come through
            // NeedDataSource.
            if (!Initialized)
            {
                this.SetDataSource(VisualFiltersGrid, true, false);

                Initialized = true;
            }
        }

        protected virtual void OnEditorQueryChanged(object sender, EventArgs e) { }

        protected virtual void OnExpressionParameterValueTextChanged(object sender, EventArgs e)
        {
            var targetTextBox = sender as TextBox;

            var gridItem = targetTextBox.NamingContainer as GridItem;

            // ItemIndex is the row's position in the bound list, so it indexes Assignments
            // directly. The raw text is stored as the value.
            Editor.Assignments[gridItem.ItemIndex].Value = targetTextBox.Text;
        }

        protected virtual void OnRequestParameterValueTextBoxTextChanged(object sender, EventArgs e)
        {
            var targetTextBox = sender as TextBox;

            var gridItem = targetTextBox.NamingContainer as GridItem;

            Editor.Assignments[gridItem.ItemIndex].Value = targetTextBox.Text;
        }

        protected virtual void OnVisualFiltersGridItemDataBound(object sender, GridItemEventArgs e) { }

        protected void OnVisualFiltersGridItemCreated(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data items get no script.
            if (!(e.Item is GridDataItem gridItem)) { return; }

            AssignExpressionModalScript(gridItem);
        }

        protected void OnVisualFiltersGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // Only DataSource is set here, without DataBind, unlike the first pre-render call.
            this.SetDataSource(VisualFiltersGrid, false, false);
        }
        protected string GetTypeIconImageUrl(EntityTypeKind kind)
        {
            // The enum value's name becomes the image file name.
            return Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + kind + ".png");
        }

        protected virtual void OnParameterSourceTypeDropdownListSelectedIndexChanged(object sender, EventArgs e)
        {
            var targetParameterSourceTypeDropdownList = sender as RadComboBox;

            var gridItem = targetParameterSourceTypeDropdownList.NamingContainer as GridItem;

            // SelectedValue must be the integer value of a VisualSourceType; int.Parse throws on
            // anything else.
            var selectedSourceType = (VisualSourceType)int.Parse(targetParameterSourceTypeDropdownList.SelectedValue);

            var currentFilterAssignment = Editor.Assignments[gridItem.ItemIndex];

            var targetParameterNameTextBox = gridItem.FindControl<TextBox>("ParameterNameTextBox");

            var targetExpressionParameterValueTextBox = gridItem.FindControl<TextBox>("ExpressionParameterValueTextBox");

            var targetExpressionParameterValueButton = gridItem.FindControl<Button>("ExpressionParameterValueButton");

            var targetRequestParameterValueTextBox = gridItem.FindControl<TextBox>("RequestParameterValueTextBox");

            currentFilterAssignment.SourceType = selectedSourceType;

            bool isExpressionSourceType = selectedSourceType == VisualSourceType.Expression;

            bool isContextSourceType = selectedSourceType == VisualSourceType.Context;

            targetExpressionParameterValueTextBox.Visible = isExpressionSourceType;

            // The expression text box shows for every user, but the wizard button shows only to
            // administrators and developers.
            targetExpressionParameterValueButton.Visible = isExpressionSourceType && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper);

            targetRequestParameterValueTextBox.Visible = isContextSourceType;

            // Choosing Context seeds both the text box and the stored value with the field name as
            // the request parameter name.
            if (currentFilterAssignment.SourceType == VisualSourceType.Context)
            {
                targetRequestParameterValueTextBox.Text = currentFilterAssignment.FieldName;
                currentFilterAssignment.Value = currentFilterAssignment.FieldName;
            }
        }

        /// <summary>
        /// Subclasses reconcile the given list with the selected query's parameters and return the
        /// list to store on the editor.
        /// </summary>
        protected abstract List<ParameterFilterAssignment> SyncQueryParametersAssignments(List<ParameterFilterAssignment>
            TargetParametersAssignments);

        protected virtual void SetDataSource(RadGrid grid, bool bindData, bool resetUse)
        {
            List<ParameterFilterAssignment> _assignments;

            // A null list means this is the first build, so it is rebuilt from the data view when
            // one exists.
            if (Editor.Assignments == null)
            {
                _assignments = new List<ParameterFilterAssignment>();

                if (Helper.DataViewDefined)
                {
                    EntityModelDataView targetDataView = ((EntityModelDataView)Component.DataViewReference.DataView);

                    if (targetDataView.Where != null)
                    {

                        // Each Where statement becomes one assignment paired with its
                        // WhereParameter by name. Single throws if no parameter, or more than one,
                        // has that name.
                        _assignments = new VisualWhereExpressionBuilder.VisualWhereStatement(targetDataView.Where,
                         targetDataView.WhereParameters,
                         Helper.GetSelectedQuery(Editor.SelectedQueryName)).Select(ws =>
                         ws.GetParameterFilter(
                             targetDataView.WhereParameters.Where(wp => wp.Name == ws.ParameterName).Single()))
                          .ToList();
                    }
                }

                this.Editor.Assignments = SyncQueryParametersAssignments(_assignments);
            }
            else
            {
                // An existing list is synced again on every call so it follows the currently
                // selected query.
                this.Editor.Assignments = SyncQueryParametersAssignments(Editor.Assignments);
            }

            if (resetUse)
            {
                // When resetUse is set, every assignment is marked as used; both calls in this
                // class pass false.
                this.Editor.Assignments.ForEach(m => m.Use = true);
            }


            grid.DataSource = this.Editor.Assignments;

            if (bindData) { grid.DataBind(); }
        }

        protected string GetAvailableParameterName(List<ParameterFilterAssignment> currentFilterAssignments)
        {
            List<string> currentlyUsedNames = currentFilterAssignments.Where(m => m.Name != null).Select(m => m.Name).ToList();

            // FirstOrDefault on ints gives 0 when nothing matches, which is why the range starts
            // at 1. With names p1 and p3 among three assignments, the result is p2.
            var firstPossible = Enumerable.Range(1, currentFilterAssignments.Count).ToArray()
                .FirstOrDefault(m => !currentlyUsedNames.Contains("p" + m));

            // When every slot is taken the name is built from the count of used names. For
            // example, p1 and p2 among two assignments give p3, and an empty list gives p1.
            return firstPossible != 0 ? "p" + firstPossible.ToString() : ("p" + (currentlyUsedNames.Count() + 1).ToString());
        }

        protected VisualSourceType GetParameterSourceType(Type SourceType, SqExpression value)
        {
            // An expression parameter with no value counts as None rather than Expression.
            if (SourceType == typeof(ExpressionParameter) && value == null)
            {
                return VisualSourceType.None;
            }

            if (SourceType == typeof(ExpressionParameter)) { return VisualSourceType.Expression; }

            if (SourceType == typeof(ContextRequestParameter)) { return VisualSourceType.Context; }
            return VisualSourceType.None;
        }

        protected string GetParameterValue(Parameter parameter)
        {
            if (parameter is ExpressionParameter expressionParameter)
            {
                // Concatenating string.Empty turns a null Value into an empty string.
                return expressionParameter.Value + string.Empty;
            }

            if (parameter is ContextRequestParameter contextRequestParameter)
            {
                return contextRequestParameter.RequestParameterName;
            }

            // Any other parameter type shows an empty value.
            return string.Empty;
        }

        private void AssignExpressionModalScript(GridItem gridItem)
        {
            var targetExpressionParameterValueTextBox = gridItem.FindControl<TextBox>("ExpressionParameterValueTextBox");

            var targetExpressionParameterValueButton = gridItem.FindControl<Button>("ExpressionParameterValueButton");

            // The wizard writes its result into this row's value text box through its client id.
            var options = new WorkflowExpressionWizardOptions(Page)
            {
                PageTitle = "Insert Data",
                WizardTitle = "Filter Expression",
                ClientValueControl = targetExpressionParameterValueTextBox.ClientID,
                ExpressionFormat = SqExpressionFormat.JScript,
                CancelPostBack = false
            };

            // The script is assigned when the item is created, so each re-created row gets it
            // again on postback.
            targetExpressionParameterValueButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
        }
    }
}
