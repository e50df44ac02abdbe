/*
 * Lets a user pick one sort field and a sort direction, and relays each change to the containing
 * view through the FieldChanged and DirectionChanged events. The host must fill AvailableFields
 * before pre-render on the first request, because the drop-down is bound from it only then. The
 * direction radio list starts disabled on the first request. Whenever DirectionEnabled disables
 * it, the list is reset to its first item, which is ascending.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource {

    public class OrderByExpression : System.Web.UI.UserControl {
        private List<string> availableFields;
        protected Panel OrderByExpressionPanel;
        protected Literal LegendText;
        protected DropDownList SelectParameterDropDown;
        protected RadioButtonList SortDirectionRadioButtonList;

        internal event EventHandler<EventArgs> FieldChanged;
        internal event EventHandler<EventArgs> DirectionChanged;

        internal bool Enabled {
            set {
                this.OrderByExpressionPanel.Enabled = value;
            }
        }

        /// <summary>
        /// Disabling also selects the first item, so IsAsc reads true whenever the direction cannot
        /// be chosen.
        /// </summary>
        internal bool DirectionEnabled {
            set {
                this.SortDirectionRadioButtonList.Enabled = value;
                if (!value)
                    this.SortDirectionRadioButtonList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The list is created lazily, so the host can add fields without a null check. This
        /// control reads it only when binding on the first request.
        /// </summary>
        internal List<string> AvailableFields {
            get {
                if (availableFields is null)
                    availableFields = new List<string>();
                return availableFields;
            }
        }

        internal string SelectedItem {
            get {
                return this.SelectParameterDropDown.SelectedValue;
            }
            set {
                this.SelectParameterDropDown.SelectedValue = value;
            }
        }

        /// <summary>
        /// Index 0 means ascending and index 1 means descending. Any other selection, including no
        /// selection (-1), reads as descending.
        /// </summary>
        internal bool IsAsc {
            get {
                return (this.SortDirectionRadioButtonList.SelectedIndex == 0);
            }
            set {
                if (value)
                    this.SortDirectionRadioButtonList.SelectedIndex = 0;
                else
                    this.SortDirectionRadioButtonList.SelectedIndex = 1;
            }
        }

        public string Title {
            get {
                return LegendText.Text;
            }
            set {
                LegendText.Text = value;
            }
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // This runs only on the first request. On postbacks the enabled state is whatever the
            // control restored or was last set to.
            if (!this.Page.IsPostBack) {
                this.SortDirectionRadioButtonList.Enabled = false;
            }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            // Binding happens once. On postbacks the items come from the drop-down's own persisted
            // state, so fields added to AvailableFields later are not shown.
            if (!this.Page.IsPostBack) {
                this.SelectParameterDropDown.DataSource = this.AvailableFields;
                this.SelectParameterDropDown.DataBind();
            }
        }

        // Handlers for events
        protected void SelectParameterDropDown_SelectedIndexChanged(object sender, EventArgs e) {
            OnOrderByFieldChanged();
        }

        protected void SortDirectionRadioButtonList_SelectedIndexChanged(object sender, EventArgs e) {
            OnOrderByDirectionChanged();
        }

        /// <summary>
        /// The event is raised only when something has subscribed. The sender is this control, and
        /// the arguments carry no data.
        /// </summary>
        private void OnOrderByFieldChanged() {
            if (FieldChanged != null) {
                this.FieldChanged(this, EventArgs.Empty);
            }
        }
        private void OnOrderByDirectionChanged() {
            if (DirectionChanged != null) {
                this.DirectionChanged(this, EventArgs.Empty);
            }
        }

    }
}
