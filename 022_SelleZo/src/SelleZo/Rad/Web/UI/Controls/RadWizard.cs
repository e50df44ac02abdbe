/*
 * Keeps the wizard's active step index and its display settings in ViewState. The navigation bar,
 * navigation buttons and progress bar are shown by default, the cancel button is hidden, and an
 * unset position reads as the enum member whose value is 0.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The wizard's active step and where it shows its navigation bar, buttons and progress bar.</summary>
    public partial class RadWizard
    {
        public virtual int ActiveStepIndex
        {
            // The index is stored as given and reads as 0 when unset.
            get { return GetViewStateValue("ActiveStepIndex", 0); }
            set { ViewState["ActiveStepIndex"] = value; }
        }

        public virtual bool DisplayNavigationBar
        {
            get { return GetViewStateValue("DisplayNavigationBar", true); }
            set { ViewState["DisplayNavigationBar"] = value; }
        }

        public virtual bool DisplayNavigationButtons
        {
            get { return GetViewStateValue("DisplayNavigationButtons", true); }
            set { ViewState["DisplayNavigationButtons"] = value; }
        }

        public virtual bool DisplayProgressBar
        {
            get { return GetViewStateValue("DisplayProgressBar", true); }
            set { ViewState["DisplayProgressBar"] = value; }
        }

        /// <summary>
        /// Of the display flags, only the cancel button defaults to hidden.
        /// </summary>
        public virtual bool DisplayCancelButton
        {
            get { return GetViewStateValue("DisplayCancelButton", false); }
            set { ViewState["DisplayCancelButton"] = value; }
        }

        public virtual RadWizardNavigationBarPosition NavigationBarPosition
        {
            // Each position setting defaults to its enum's zero member.
            get { return GetViewStateValue("NavigationBarPosition", default(RadWizardNavigationBarPosition)); }
            set { ViewState["NavigationBarPosition"] = value; }
        }

        public virtual RadWizardNavigationButtonsPosition NavigationButtonsPosition
        {
            get { return GetViewStateValue("NavigationButtonsPosition", default(RadWizardNavigationButtonsPosition)); }
            set { ViewState["NavigationButtonsPosition"] = value; }
        }

        public virtual RadWizardProgressBarPosition ProgressBarPosition
        {
            get { return GetViewStateValue("ProgressBarPosition", default(RadWizardProgressBarPosition)); }
            set { ViewState["ProgressBarPosition"] = value; }
        }
    }
}
