/*
 * Provides a drop-down property editor that lists the built-in palettes and the chart's custom
 * palettes and returns the chosen name. EditValue fills the shared ListBox and shows it through
 * the editor service. It keeps that service in a field so the selection handler can close the
 * drop-down once an item is picked.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Rad.Charting;

namespace SelleZo.Rad.Web.Design
{
    internal class ChartPaletteEditorFromAL : UITypeEditor
    {
        public ListBox columnsListing = new ListBox();
        public string oldValue = String.Empty;

        /// <summary>
        /// Null until EditValue gets the service from a non-null provider.
        /// </summary>
        private IWindowsFormsEditorService editorService = null;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            columnsListing.SelectedIndexChanged +=
new System.EventHandler(columnsListing_SelectedIndexChanged);
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context,
IServiceProvider provider, object value)
        {
            // The incoming value must not be null, since ToString is called on it.
            oldValue = value.ToString();
            if (provider != null)
                editorService = provider.GetService(typeof(IWindowsFormsEditorService))
as IWindowsFormsEditorService;

            if (editorService != null)
            {
                // Throws InvalidCastException if the edited object is not a
                // RadChartDesignersActionList.
                Chart chart1 = ((RadChartDesignersActionList)context.Instance).baseControl.Chart;
                columnsListing.Items.Clear();
                // "(None)" comes first, so built-in palettes start at index 1 and custom palettes
                // follow them.
                columnsListing.Items.Add("(None)");
                for (int c = 0; c < PalettesCollection.Palettes.Count; c++)
                {
                    columnsListing.Items.Add(PalettesCollection.Palettes[c].ToString());
                }
                for (int c = 0; c < chart1.CustomPalettes.Count; c++)
                {
                    columnsListing.Items.Add(chart1.CustomPalettes[c].Name.ToString());
                }

                columnsListing.Size = columnsListing.PreferredSize;
                columnsListing.Height = columnsListing.PreferredHeight;
                // Blocks until the drop-down closes.
                editorService.DropDownControl(columnsListing);
                // With nothing selected, the incoming value is returned unchanged.
                if (columnsListing.SelectedItem != null)
                    value = columnsListing.SelectedItem;
            }
            return value;
        }
        public void columnsListing_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (editorService != null)
                editorService.CloseDropDown();
        }

    }
}
