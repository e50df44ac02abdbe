/*
 * Wizard event handlers that copy each legend and title control's value straight into the working
 * chart as the user edits. They cast the chart's Legend and ChartTitle to their concrete label
 * types and set appearance properties directly, with no staging step.
 */
using System;

using System.ComponentModel.Design;
using System.Windows.Forms;
using SelleZo.Rad.Charting.Styles;

namespace SelleZo.Rad.Charting.Design.Wizard
{
    internal partial class Wizard : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The marker figure comes from the selected item's display text, so the list items must
        /// read as figure names.
        /// </summary>
        private void ddl_LLT_Legend_Marker_DropDownClosed(object sender, EventArgs e)
        {
            ((ExtendedLabel)ChartControlWorking.Chart.Legend).Appearance.ItemMarkerAppearance.Figure = ddl_LLT_Legend_Marker.SelectedItem.ToString();
        }
        private void cb_LLT_Legend_Visible_CheckedChanged(object sender, EventArgs e)
        {
            ((Style)((ExtendedLabel)ChartControlWorking.Chart.Legend).Appearance).Visible = cb_LLT_Legend_Visible.Checked;
        }

        #region Title

        /// <summary>
        /// Runs on Leave rather than on each keystroke, so the title updates once the box loses
        /// focus.
        /// </summary>
        private void tb_LLT_Title_Text_Leave(object sender, System.EventArgs e)
        {
            ((ChartBaseLabel)ChartControlWorking.Chart.ChartTitle).TextBlock.Text = tb_LLT_Title_Text.Text;
        }

        /// <summary>
        /// The selected index, not the item text, goes to GetEnumValue, so the dropdown's item
        /// order decides which alignment is applied.
        /// </summary>
        private void ddl_LLT_Title_Aligment_DropDownClosed(object sender, System.EventArgs e)
        {
            ((LayoutStyle)((ChartLabel)ChartControlWorking.Chart.ChartTitle).Appearance).Position.AlignedPosition = (AlignedPositions)GetEnumValue(typeof(AlignedPositions), this.ddl_LLT_Title_Aligment.SelectedIndex);
        }

        private void cb_LLT_Title_Visible_CheckedChanged(object sender, System.EventArgs e)
        {
            ((Style)((ChartLabel)ChartControlWorking.Chart.ChartTitle).Appearance).Visible = this.cb_LLT_Title_Visible.Checked;
        }
        #endregion
    }
}
