/*
 * Keeps the create-new and use-existing radio buttons mutually exclusive by exposing each as a
 * bool property.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer {
    public partial class RestServiceUsageOptions : UserControl {
        /// <summary>
        /// Setting either property writes the opposite value to the other button, so true on one
        /// always clears the other.
        /// </summary>
        internal bool UseExisting {
            get { return UseExistingRadioButton.Checked; }
            set { UseExistingRadioButton.Checked = value;
                  CreateNewRadioButton.Checked = !value;
            }
        }

        internal bool CreateNew {
            get { return CreateNewRadioButton.Checked; }
            set {
                CreateNewRadioButton.Checked = value;
                UseExistingRadioButton.Checked = !value;
            }
        }
    }
}
