/*
 * Modal dialog settings for the solution picker page: a fixed URL, a centred, scrollable and
 * resizable 600×500 pixel window, and values passed to the picker under query string keys.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class SolutionPickerPageModalDialogOptions : ShowModalDialogOptions
    {
        #region Constant(s)

        private const String InitialPathKey = "defaultUrl";
        private const String BasePathKey = "baseUrl";
        internal const String SelectedSolutionKey = "selectedSolution";

        #endregion
        #region Constructor(s)

        /// <summary>
        /// Starts with an empty query string, so BasePath and SelectedSolution are empty until they
        /// are set.
        /// </summary>
        public SolutionPickerPageModalDialogOptions(Control owner) : this(owner, String.Empty)
        {
        }

        public SolutionPickerPageModalDialogOptions(Control owner, String query) : base(owner, query)
        {
            Url = "~/Web/UI/Solutions/SolutionPickerWizard.aspx";
            Center = true;
            Scrollable = true;
            Resizable = true;
            Width = Unit.Pixel(600);
            Height = Unit.Pixel(500);
        }

        #endregion
        #region Instance Propert(y/ies)

        public String BasePath
        {
            get { return (QueryString[BasePathKey]); }
            set { QueryString[BasePathKey] = value; }
        }

        public Guid SelectedSolution
        {
            get
            {
                // Read from the dialog's query string under the "selectedSolution" key.
                var value = QueryString[SelectedSolutionKey];

                if ( !String.IsNullOrEmpty( value ) )
                {
                    // A non-empty value that is not a well-formed GUID makes the Guid constructor
                    // throw FormatException.
                    return ( new Guid( value ) );
                }

                // Missing or empty values give Guid.Empty, which the picker treats as "no
                // preselection".
                return ( Guid.Empty );
            }
        }
        #endregion
    }
}
