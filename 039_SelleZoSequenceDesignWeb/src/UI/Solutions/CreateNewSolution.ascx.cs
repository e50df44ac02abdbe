/*
 * Lets the user pick a solution type, enter a name, and then builds a new Solution object from
 * those choices. On the first render, the type list is filled from the definition service factory.
 * Each entry is labelled with its DisplayName attribute or its type name, and its value is the
 * assembly-qualified type name. Selecting an entry shows its name and Description attribute in two
 * labels. CreateSolution instantiates the selected type through reflection, or a plain Solution
 * when nothing is selected. A server validator rejects names already used by a solution.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Events;

using IWorkflowDefinitionService = SelleZo.Sequence.Runtime.IWorkflowDefinitionService;
using IWorkflowEngine = SelleZo.Sequence.Runtime.IWorkflowEngine;
using IServiceProviderEx = SelleZo.Sequence.Runtime.IServiceProviderEx;
using SequencePage = SelleZo.Sequence.Design.Web.UI.SequencePage;
using SelleZo.Sequence.ShowDialogs;
using SelleZo.Sequence.Design.Web.UI.ShowDialogs;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class CreateNewSolution: UserControl
    {
        #region Fields

        protected System.Web.UI.WebControls.ListBox solutionTypesList;
        protected System.Web.UI.WebControls.Label NameSolutionType;
        protected System.Web.UI.WebControls.Label DescriptionSolutionType;
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
        protected System.Web.UI.WebControls.CustomValidator UniqueSolutionNameValidator;
        protected System.Web.UI.WebControls.CheckBox openWizardChk;

        #endregion

        #region Public Methods

        public SequencePage SequencePage
        {
            get 
            {
                // The `as` cast yields null when the hosting page is not a SequencePage, and
                // Engine would then throw a NullReferenceException.
                return Page as SequencePage;
            }
        }

        public IWorkflowEngine Engine
        {
            get
            {
                return SequencePage.Engine;
            }
        }

        public IWorkflowDefinitionService DefinitionService
        {
            get
            {
                return Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        public string SolutionName
        {
            get
            {
                // EnsureChildControls runs CreateChildControls once before the text box is
                // touched, so a host can read or set the name early in the page lifecycle.
                EnsureChildControls();
                return NameTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                NameTextBox.Text = value;
            }
        }

        public bool OpenConfigurationWizard
        {
            get
            {
                EnsureChildControls();
                return openWizardChk.Checked;
            }
            set
            {
                EnsureChildControls();
                openWizardChk.Checked = value;
            }
        }

        public Solution CreateSolution()
        {
            Solution solution;

            // SelectedValue is empty when no item is selected, so the code falls back to a base
            // Solution.
            if (!String.IsNullOrEmpty(solutionTypesList.SelectedValue))
            {
                // The stored value is an assembly-qualified name, which Type.GetType resolves back
                // to the type. If it resolves to null, Activator.CreateInstance throws
                // ArgumentNullException. The created object is cast to Solution.
                solution = (Solution)Activator.CreateInstance(GetSelectedSoutionType());
            }
            else
            {
                solution = new Solution();
            }            

            // Name and Alias start out identical. For example, entering "Orders" gives Name
            // "Orders" and Alias "Orders".
            solution.Name = solution.Alias = SolutionName;

            return solution;
        }

        #endregion

        #region Life Cycle Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // These field names match the properties of the anonymous items built in OnPreRender:
            // Name is displayed and Type is posted back as the value.
            solutionTypesList.DataTextField = "Name"; solutionTypesList.DataValueField = "Type";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Items are bound only on the first request. On postbacks the list restores its items
            // and selection on its own, so rebinding here would reset the user's choice.
            if (!IsPostBack)
            {
                //Select the first item in the list
                solutionTypesList.SelectedIndex = 0;
                solutionTypesList.DataSource = DefinitionService.Factory.GetSolutionTypes().Select(t => new
                {
                    Name = t.GetAttribute<DisplayNameAttribute>() == null || string.IsNullOrEmpty(t.GetAttribute<DisplayNameAttribute>().DisplayName) ? t.Name : t.GetAttribute<DisplayNameAttribute>().DisplayName,
                    Type = t.AssemblyQualifiedName
                });
                solutionTypesList.DataBind();
                                
                // This runs after DataBind so that SelectedItem refers to a bound item.
                SetSolutionTypeDetails();
            }
        }

        #endregion

        #region Event Handlers

        protected void OnUniqueSolutionNameValidatorValidate(object source, ServerValidateEventArgs args)
        {
            // The comparison ignores case and covers every existing solution, so "orders" is
            // rejected when "Orders" exists.
            bool exists = DefinitionService.Solutions.Any(s => string.Equals(s.Name, SolutionName, StringComparison.InvariantCultureIgnoreCase));
            args.IsValid = !exists;
        }

        #endregion

        #region Delegate Handlers

        protected void OnSolutionTypesListSelectedIndexChanged(object sender, EventArgs e)
        {
            SetSolutionTypeDetails();
        }

        #endregion

        #region Private Methods

        void SetSolutionTypeDetails()
        {
            // This assumes an item is selected; SelectedItem is null otherwise, for example when
            // the factory returned no types.
            NameSolutionType.Text = solutionTypesList.SelectedItem.Text;
            Type type = GetSelectedSoutionType();
            // The description label is left empty when the type carries no Description attribute.
            DescriptionSolutionType.Text = type.GetAttribute<DescriptionAttribute>() == null ? string.Empty : type.GetAttribute<DescriptionAttribute>().Description;
        }

        private Type GetSelectedSoutionType()
        {
            return Type.GetType(solutionTypesList.SelectedValue);
        }

        #endregion

    }
}
