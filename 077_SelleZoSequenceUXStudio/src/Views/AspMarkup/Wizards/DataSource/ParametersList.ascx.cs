/*
 * Edits a collection of parameters shown in a list box next to a single editor, with an optional
 * second list box of available parameter names that can be transferred in. Parameters is the
 * model: each list box handler changes the collection first, then rebinds or reselects so that the
 * list box index matches the collection index and the editor shows the selected parameter. The
 * collection's view state is saved next to the control's own state and restored on postback. An
 * "initialized" flag in view state makes the first pre-render bind the list, select the first
 * parameter and apply the AllowAddNew and ShowAvailableParameters settings.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource {

    public partial class ParametersList : UserControl, IParametersListView {
        private ParameterCollection parameterCollection;
        private int? deletedParameterIndex;
        protected PlaceHolder AvailableParametersPlaceHolder;
        protected Label AvailableParametersLabel;
        protected UpdatePanel AvailableParametersUpdatePanel;
        protected RadListBox AvailableParametersListBox;
        protected Label ParametersLabel;
        protected RadListBox ParametersListBox;
        protected UpdatePanel ParametersListBoxUpdatePanel;
        protected Button AddParameterButton;
        protected UpdatePanel ParameterEditorsUpdatePanel;
        protected ParameterEditor ParametersEditor;

        /// <summary>
        /// The collection is created on first access and starts tracking view state at once, so
        /// later changes are recorded and saved through SaveViewState.
        /// </summary>
        public ParameterCollection Parameters {
            get {
                if (parameterCollection == null) {
                    parameterCollection = new ParameterCollection();
                    ((IStateManager)parameterCollection).TrackViewState();
                }

                return parameterCollection;
            }
        }

        private bool Initialized {
            get { return ViewState.Get("initialized", false); }
            set { ViewState.Set("initialized", value); }
        }

        public bool AllowAddNew {
            get { return ViewState.Get<Boolean>("allowAdd", true); }
            set { ViewState.Set("allowAdd", value); }
        }

        /// <summary>
        /// Reading returns null when ShowAvailableParameters is false. Otherwise it rebuilds the
        /// map from the list box, where each item's text is the name and its value is the
        /// assembly-qualified type name. Type.GetType is called with throwOnError set to true, so a
        /// type that cannot be loaded throws, and two items with the same text make Add throw.
        /// </summary>
        public IDictionary<string, Type> AvailableParameters {
            get {
                IDictionary<string, Type> result = null;
                if (ShowAvailableParameters)
                {
                    result = new Dictionary<string, Type>();
                    for (int i = 0; i < AvailableParametersListBox.Items.Count; i++)
                    {
                        RadListBoxItem item = AvailableParametersListBox.Items[i];
                        result.Add(item.Text, Type.GetType(item.Value, true));
                    }
                }
                return result;
            }
            set {
                // Makes sure the child list box exists before it is cleared and refilled.
                EnsureChildControls();
                AvailableParametersListBox.Items.Clear();
                foreach (var item in value) {
                    AvailableParametersListBox.Items.Add(new RadListBoxItem(item.Key, item.Value.AssemblyQualifiedName));
                }
            }
        }

        public bool ShowAvailableParameters {
            get { return ViewState.Get<Boolean>("showAvailable", false); }
            set { ViewState.Set("showAvailable", value); }
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Handlers attached in code are not kept across requests, so the subscription is
            // repeated on every load.
            ParametersEditor.ParameterChanged += OnEditorChanged;
        }

        protected override void OnPreRender(EventArgs e) {

            if (!Initialized) {
                Initialized = true;
                ParametersListBox.DataSource = Parameters;
                ParametersListBox.DataBind();
                if (Parameters.Count > 0) {
                    ParametersEditor.Parameter = Parameters[0];
                    ParametersListBox.SelectedIndex = 0;
                }
                if (ShowAvailableParameters) {
                    SetupAvailableParametersLayout();
                }
                AddParameterButton.Visible = AllowAddNew;
            }

            // This runs on every request, so the editor stays disabled while the collection is
            // empty, for example after the last parameter is deleted.
            ParametersEditor.Enabled = Parameters.Count > 0;
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
        }

        /// <summary>
        /// Expects the two-slot array built by SaveViewState: slot 0 holds the base control state
        /// and slot 1 the collection's state. An empty slot is skipped.
        /// </summary>
        protected override void LoadViewState(object savedState) {

            if (savedState != null) {
                var memento = (object[])savedState;
                if (memento[0] != null) { base.LoadViewState(memento[0]); }
                if (memento[1] != null) { ((IStateManager)Parameters).LoadViewState(memento[1]); }
            }
        }

        protected override object SaveViewState() {
            object baseState = base.SaveViewState();

            var memento = new object[2];
            memento[0] = baseState;
            if (Parameters != null) {
                memento[1] = ((IStateManager)Parameters).SaveViewState();
            }
            return memento;
        }

        /// <summary>Occurs when selecting item in <see cref="ParametersListBox"/></summary>
        // Handlers for events
        protected void OnParametersListBoxSelectedIndexChanged(object sender, EventArgs e) {
            // The list box index is used directly as the collection index, which works because the
            // handlers keep both in the same order.
            Parameter parameter = Parameters[ParametersListBox.SelectedItem.Index];
            ParametersEditor.Parameter = parameter;
        }

        protected void OnParametersListBoxReordering(object sender, RadListBoxReorderingEventArgs e) {
            // The index is read before the removal. For example, with an offset of 1 the item at
            // index 2 is removed and reinserted at 3, moving it down one place; any other offset
            // moves it up one place.
            int index = e.Items[0].Index;
            Parameter parameter = Parameters[e.Items[0].Index];
            Parameters.Remove(parameter);
            if (e.Offset == 1) {
                Parameters.Insert(index + 1, parameter);
            }
            else {
                Parameters.Insert(index - 1, parameter);
            }
        }

        protected void OnParametersListBoxDeleting(object sender, RadListBoxDeletingEventArgs e) {
            // The index is kept in a field so that the Deleted handler can select a neighbouring
            // parameter afterwards.
            deletedParameterIndex = e.Items[0].Index;
            var parameter = Parameters[deletedParameterIndex.Value];
            Parameters.Remove(parameter);
        }

        protected void OnParametersListBoxDeleted(object sender, RadListBoxEventArgs e) {
            // Selects the parameter now at the deleted position, or the last one if the deleted
            // parameter was last. For example, deleting index 2 of three leaves two parameters, so
            // the index is clamped to 1. Nothing is selected if the collection became empty.
            if (deletedParameterIndex.HasValue && Parameters.Count > 0) {
                Parameter parameter = null;
                if (deletedParameterIndex >= Parameters.Count) {
                    deletedParameterIndex = Parameters.Count - 1;
                }
                parameter = Parameters[deletedParameterIndex.Value];
                ParametersListBox.SelectedIndex = deletedParameterIndex.Value;
                ParametersEditor.Parameter = parameter;
            }
        }

        protected void OnParametersListBoxItemDataBound(object sender, RadListBoxItemEventArgs e) {
            // Items bound to anything other than a Parameter are left unchanged.
            Parameter parameter = e.Item.DataItem as Parameter;
            if (parameter != null) {
                bool isNew;
                Label name = e.Item.FindControl<Label>("ParameterName");
                name.Text = parameter.Name;
                name.Attributes["title"] = parameter.Name;
                Label value = e.Item.FindControl<Label>("ParameterValue");
                // The title attribute gives the label a hover tooltip with the same expression
                // text it displays.
                value.Attributes["title"] = ParameterSourceEditor.GetParameterExpression(parameter, out isNew);
                value.Text = ParameterSourceEditor.GetParameterExpression(parameter, out isNew);
            }
        }

        protected void OnAddParameterButtonClick(object sender, EventArgs e) {
            // Uses one more than the highest number found after the case-insensitive
            // "newparameter" prefix, whose 12 characters Substring skips. For example,
            // "newparameter1" and "NewParameter4" give "newparameter5", while "newparameterX" is
            // ignored because its suffix does not parse.
            int newParameterNumber = 1;

            for (int i = 0; i < Parameters.Count; i++) {
                int number;
                if (Parameters[i].Name.StartsWith("newparameter", StringComparison.OrdinalIgnoreCase) &&
                    int.TryParse(Parameters[i].Name.Substring(12), out number) &&
                    number >= newParameterNumber) {
                    newParameterNumber = number + 1;
                }
            }
            var newItem = new Parameter();
            newItem.Name = string.Format("newparameter{0}", newParameterNumber);
            Parameters.Add(newItem);
            // After rebinding, the new parameter is the last item, so it is selected and opened in
            // the editor.
            ParametersListBox.DataSource = Parameters;
            ParametersListBox.DataBind();
            ParametersListBox.SelectedIndex = ParametersListBox.Items.Count - 1;
            ParametersEditor.Parameter = newItem;
        }

        protected void OnAvailableParametersListBoxTransferring(object sender, RadListBoxTransferringEventArgs e) {
            // Only the first transferred item is used, and a name already present (compared with
            // exact case) is not added again. Setting Cancel stops the list box from moving the
            // item itself, so the item stays in the available list and the collection decides what
            // is shown.
            RadListBoxItem item = e.Items[0];
            bool existingParameter = false;
            for (int i = 0; i < Parameters.Count; i++) {
                if (Parameters[i].Name == item.Text) {
                    existingParameter = true;
                    break;
                }
            }
            if (!existingParameter) {
                var parameter = new Parameter(item.Text);
                Parameters.Add(parameter);
                ParametersListBox.DataSource = Parameters;
                ParametersListBox.DataBind();
                ParametersListBox.SelectedIndex = ParametersListBox.Items.Count - 1;
                ParametersEditor.Parameter = parameter;
            }
            e.Cancel = true;
        }

        private void OnEditorChanged(object sender, EventArgs e) {
            // Replaces the selected parameter with the editor's instance at the same position. It
            // then rebinds so the row shows the edit, and restores the selection index.
            int selectedParameterIndex = ParametersListBox.SelectedItem.Index;
            var editor = (ParameterEditor)sender;
            var oldParameter = Parameters[selectedParameterIndex];
            Parameters.Remove(oldParameter);
            Parameters.Insert(ParametersListBox.SelectedItem.Index, editor.Parameter);
            ParametersListBox.DataSource = Parameters;
            ParametersListBox.DataBind();
            ParametersListBox.SelectedIndex = selectedParameterIndex;
        }

        /// <summary>
        /// Hides the editor's name display and shows the placeholder that holds the
        /// available-parameters list.
        /// </summary>
        private void SetupAvailableParametersLayout() {
            ParametersEditor.DisplayName = false;
            AvailableParametersPlaceHolder.Visible = true;
        }
    }

}
