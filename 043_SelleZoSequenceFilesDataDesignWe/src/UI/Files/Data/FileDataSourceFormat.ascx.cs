/*
 * Lets the user pick a format culture from a combo box of all specific cultures, sorted by English
 * name and bound once, and exposes the choice as a CultureInfo that is null when nothing usable is
 * selected.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class FileDataSourceFormat : SequenceUserControl
    {
        protected Label FormatLabel;
        protected RadComboBox FormatComboBox;

        /// <summary>
        /// Kept in ViewState so the culture list is bound only on the first render and later
        /// postbacks reuse the combo's saved items.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        internal CultureInfo Culture
        {
            get
            {
                if (string.IsNullOrEmpty(FormatComboBox.SelectedValue))
                    return null;

                try
                {
                    // The selected value is read as a culture name, e.g. "fr-FR"; an unknown name
                    // is traced, reported through IUIService when one is available, and yields
                    // null.
                    return CultureInfo.GetCultureInfo(FormatComboBox.SelectedValue);
                }
                catch (CultureNotFoundException ex)
                {
                    WorkflowEngineTrace trace = DiagnosticUtility.Designtime;

                    if (trace.ShouldTraceError)
                    {
                        trace.TraceErrorData(ex);
                    }

                    GetService<IUIService>()?.ShowError(DesignRs.ExSelectedCultureNotFound);

                    return null;
                }
            }
            set
            {
                // A null value leaves the current selection unchanged, so the setter cannot clear
                // it.
                if (value != null)
                {
                    FormatComboBox.SelectedValue = value.Name;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The empty message is reapplied on every render, not only on the first.
            FormatComboBox.EmptyMessage = DesignRs.SelectFormat;

            if (!Initialized)
            {
                FormatComboBox.DataSource = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                                                       .OrderBy(ci => ci.EnglishName);

                FormatComboBox.DataBind();

                Initialized = true;
            }
        }
    }
}
