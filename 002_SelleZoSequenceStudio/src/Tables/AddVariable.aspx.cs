/*
 * Provides the code-behind for a form that adds one global workflow variable with a name, an
 * optional alias and a type picked from a combo box. A valid click opens an edit context on the
 * global variables definition from IWorkflowDesignService, appends the variable, submits the
 * changes and redirects to variables.aspx. Names are checked for uniqueness against existing
 * global variables without regard to case. Save failures are written to the event log while the
 * user stays on the form.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
   public class AddVariable : TableAddBasePage
   {
      #region Fields

      protected System.Web.UI.WebControls.Label lblTableName;
      protected System.Web.UI.WebControls.Label NameLabel;
      protected System.Web.UI.WebControls.TextBox Name;
      protected System.Web.UI.WebControls.RequiredFieldValidator NameRequired;
      protected System.Web.UI.WebControls.CustomValidator NameUnique;
      protected System.Web.UI.WebControls.Label AliasLabel;
      protected System.Web.UI.WebControls.TextBox Alias;
      protected System.Web.UI.WebControls.Label VariableTypesLable;
      protected Forms.Web.UI.Controls.ComboBox VariableTypes;
      protected System.Web.UI.WebControls.RequiredFieldValidator VariableTypesRequired;

      #endregion Fields

      #region Events Handling

      protected void Page_Load(object sender, EventArgs e)
      {
         if (!IsPostBack)
         {
            SetLabels();
            SetTitles();
         }

         // Subscribed again on each request, because the click arrives on a postback and handlers
         // are not kept across requests.
         Master.AddButtonClick += this.OnAddButtonClick;
      }

      #endregion Events Handling

      #region Protected methods

      protected override void SetLabels()
      {
         NameLabel.Text = RsFieldLabels.Name;
         AliasLabel.Text = RsFieldLabels.Alias;
         VariableTypesLable.Text = RsFieldLabels.Type;

         NameRequired.ErrorMessage = RsAlerts.NameEmpty;
         VariableTypesRequired.ErrorMessage = RsAlerts.TypeNameEmpty;
         NameUnique.ErrorMessage = RsAlerts.NameUnique;
      }

      protected override void SetTitles()
      {
         lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.GlobalVariablesView);
      }

      /// <summary>
      /// Overridden as empty, so this page registers no client script variables.
      /// </summary>
      protected override void RegisterJavascriptVariables() { }

      protected void OnAddButtonClick(object sender, EventArgs e)
      {
         if (!Page.IsValid)
         {
            return;
         }

         try
         {
            var designService = Engine.GetService<IWorkflowDesignService>();
            // Changes go through the edit context and are persisted only by SubmitChanges; the
            // using block disposes the context whether or not the submit succeeds.
            using (var designContext = designService.RequestEditContext(DefinitionService.GlobalVariables))
            {
               var globalVariables = (GlobalWorkflowVariableDefinition)designContext.RootWorkflowElement;
               // An empty alias falls back to the name: Name "Total" with a blank alias stores
               // Alias "Total". The type is looked up by treating the combo box's selected value
               // as a type name.
               globalVariables.Items.Add(
                   new WorkflowVariable
                   {
                       IsGlobal = true,
                       Name = Name.Text,
                       Alias = string.IsNullOrEmpty(Alias.Text) ? Name.Text : Alias.Text,
                       Type = Type.GetType(VariableTypes.SelectedValue)
                   });

               designContext.SubmitChanges(WorkflowEditContextSubmitOptions.All);
            }

            RedirectDataViewPage();
         }
         catch (System.Threading.ThreadAbortException)
         {
            // Page move has been aborted for some reason.
         }
         catch (Exception ex)
         {
            // Errors other than the redirect's abort are only logged; no message is shown, and the
            // form stays as submitted.
            DiagnosticUtility.EventLog.LogError(ex.Message, ex);
         }
      }

      #endregion

      #region Public properties

      public TableAddPage Master { get { return (TableAddPage)Page.Master; } }

      #endregion Public properties

      protected override void OnPreRender(EventArgs e)
      {
         // Points the master's data view link at the variables list.
         Master.DataViewPageName = "variables.aspx";
         base.OnPreRender(e);
      }

      protected override void RedirectDataViewPage()
      {
         // Passing true ends the response, which raises the ThreadAbortException that the add
         // handler catches.
         Response.Redirect("variables.aspx?queryPath=" + QueryPath, true);
      }

      protected void OnNameUniqueServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
      {
         args.IsValid = true;
         var globalVariables = DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition;

         // Starts valid and stays so when the global variables are not a
         // GlobalWorkflowVariableDefinition or have no items; otherwise any name equal under an
         // ordinal ignore-case comparison fails.
         if (globalVariables != null && globalVariables.Items != null)
         {
            args.IsValid = !globalVariables.Items.Any(gv => string.Equals(gv.Name, args.Value, StringComparison.OrdinalIgnoreCase));
         }
      }
   }
}
