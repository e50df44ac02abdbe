using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Gives plain text boxes the behaviour of input controls through its input settings.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadInputManager : RadWebControl
    {
        private readonly InputSettingsCollection inputSettings = new InputSettingsCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InputSettingsCollection InputSettings
        {
            get { return inputSettings; }
        }
    }
}
